using System;
using System.Collections;
using System.Collections.Generic;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.Generic.Event;
using Crestron.DeviceDrivers.SDK.Generic.Attribute;
using Crestron.DeviceDrivers.SDK.Generic.Feedback;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.Sdk.Digital.Button;
using Crestron.DeviceDrivers.SDK.Generic.Action;
using Crestron.DeviceDrivers.SDK.Generic.Property;
using SOLNOTEC.SDK.Definitions;

/*
** Configure a lock.
*/
namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPairedLock : CPLLCSDKPlatformExtension
    {
        #region -- Platform Members Vars --

        // Lock Device.
        private SOLNOTECLockDevice _device;
        private CPLLCSDKDeviceLock _sdkDevice;

        #endregion

        #region -- Constructor --

        /*
        ** Parameterized Constructor.
        ** device = Device Object.
        ** testing = Testing mode.
        */
        public CPLLCSDKPairedLock(CPLLCSDKPlatform owner, SOLNOTECLockDevice device, bool testing = false)
            : base(owner, device.ID)
        {
            this.Device = device;

            _device = device;

            // Set the class object.
            Base = this;
            Entity = this;

            // Set the device module name.
            _module = SOLNOTECCommon.lockPaired;

            // Set the testing status.
            isTesting = testing;
            Settings.isTesting = testing;

            // Set device UX category.
            UxCategory = DeviceUxCategory.Lock;

            // Setup the default settings.
            Settings.hasUi = false;

            Settings.hasActions = true;
            Settings.hasEvents = true;

            // Only open lock.
            _device.hasStop = false;

            this.removePropertiesUI();

            // Setup the backend device.
            _sdkDevice = new CPLLCSDKDeviceLock(Base, _device);

            // Establish attributes.
            _sdkDevice.establishAttributes(this.ApplyConfigurationItems);

            // Establish properties.
            _sdkDevice.establishProperties();
        }

        #endregion

        #region -- Platform Properties --

        #endregion

        #region -- Platform Helper Methods --

        #endregion

        #region -- ToString Method --

        public override string ToString()
        {
            return $"{SOLNOTECCommon.lockPaired} - {_device.Name}";
        }

        #endregion

        #region -- Platform Methods --

        // Method called when an update is received from the main platform class.
        public override void updateDevice(SOLNOTECBaseDevice device)
        {
            onConsole?.Invoke($"{SOLNOTECCommon.lockPaired} - {_device.Name}: Update Device!");

            _device = (SOLNOTECLockDevice)device;
        }

        // Method called when we need to establish this device.
        public override void Link()
        {
            onConsole?.Invoke($"{SOLNOTECCommon.lockPaired} - {_device.Name}: Establishing ... {isTesting}!");

            _name = _device.Name;

            // Setup backend.
            _sdkDevice.onConsole = toConsole;
            _sdkDevice.onException = onException;
            _sdkDevice.Link();
        }

        #endregion

        #region -- SIMPL+ Method Calls --

        public override void Update()
        {
            _sdkDevice.Update();
        }

        // Trigger from app for triggering the event.
        public override void Trigger(string user)
        {
            onConsole?.Invoke($"{SOLNOTECCommon.lockPaired} - {_device.Name}: Trigger: " + user);

            // Send to our event watcher.
            if (Events.ContainsKey(user))
            {
                Events[user].Trigger();
            }
        }

        #endregion

        #region -- SIMPL+ Helper Methods --

        // Apply configuration items to library.
        protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            onConsole?.Invoke($"{SOLNOTECCommon.lockPaired} - {_device.Name}: {action}, {stepId}");

            // Skip feedback.
            if (stepId == SOLNOTECCommon.setupStepId)
            {
                // Skip.
                return null;
            }

            base.ApplyConfigurationItems(action, stepId, values);

            // See if this is the last step.
            if (eDict.Count == 0)
            {
                // Setup the attibutes.
                _sdkDevice.RetrieveAttributes();

                // Establish Actions.
                _sdkDevice.establishActions();

                // Establish Events.
                _sdkDevice.establishEvents();

                // Synchronize with the device.
                _sdkDevice.handleInitialization();

                // Inform the library the definition has changed.
                base.RaiseDefinitionChangedEvent();

                // Wrap up.
                this.onEnd();

                if (_device.hasPolling)
                {
                    _device.pollingUpdate();
                }
            }

            // Send along Errors
            return handleApplyConfigurationItemsReturn();
        }

        #endregion
    }
}
