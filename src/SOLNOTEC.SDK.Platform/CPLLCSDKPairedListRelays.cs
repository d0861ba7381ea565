using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
** Configure a match relays device.
*/
namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPairedListRelays : CPLLCSDKPlatformExtension
    {
        #region -- Platform Members Vars --

        // Match Relays main device.
        private SOLNOTECBaseDevice _device;
        private CPLLCSDKDeviceListRelays _sdkDevice;

        // Inform client when we apply.
        public Action<CPLLCSDKPairedListRelays> onApplied;

        #endregion

        #region -- Constructor --

        /*
        ** Parameterized Constructor.
        ** device = Device Object.
        ** item = Name of one relay.
        ** number = Number of relays.
        ** sensor = Optional sensor driving the heat and cool relays.
        ** testing = Testing mode.
        */
        public CPLLCSDKPairedListRelays(CPLLCSDKPlatform owner, SOLNOTECBaseDevice device, string item, int number = 48, CPLLCHVACDevice sensor = null, bool testing = false)
            : base(owner, device.ID)
        {
            this.Device = device;

            _device = device;

            // Set the class object.
            Base = this;
            Entity = this;

            // Set the device module name.
            _module = SOLNOTECCommon.deviceListRelays;

            // Set the testing status.
            isTesting = testing;
            Settings.isTesting = testing;

            // Set device UX category.
            UxCategory = DeviceUxCategory.Other;

            // Setup the default settings.
            Settings.isDevice = true;
            Settings.hasActions = true;
            Settings.hasEvents = true;

            // Setup the backend device.
            _sdkDevice = new CPLLCSDKDeviceListRelays(Base, _device, item, number, sensor);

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
            return $"{SOLNOTECCommon.deviceListRelays} - {_device.Name}";
        }

        #endregion

        #region -- Platform Methods --

        // Method called when an update is received from the main platform class.
        public override void updateDevice(SOLNOTECBaseDevice device)
        {
            onConsole?.Invoke($"{SOLNOTECCommon.deviceListRelays} - {_device.Name}: Update Device!");

            _device = device;
        }

        // Method called when we need to establish this device.
        public override void Link()
        {
            onConsole?.Invoke($"{SOLNOTECCommon.deviceListRelays} - {_device.Name}: Establishing ... {isTesting}!");

            _name = _device.Name;

            // Setup backend.
            _sdkDevice.onConsole = toConsole;
            _sdkDevice.onException = onException;
            _sdkDevice.Link();
        }

        // Set the relay pass the class in.
        public void setRelay(int index, SOLNOTECRelayDevice relay)
        {
            onConsole?.Invoke($"{SOLNOTECCommon.deviceListRelays} - {_device.Name}: Adding: {index}, {relay?.Name}");

            _sdkDevice.setRelay(index, relay);
        }

        // Set the name.
        public bool setDeviceName(int index, string name)
        {
            onConsole?.Invoke($"{SOLNOTECCommon.deviceListRelays} - {_device.Name}: Setting: {index}, {name}");

            return _sdkDevice.setDeviceName(index, name);
        }

        // Refresh the names.
        public void refreshNames()
        {
            onConsole?.Invoke($"{SOLNOTECCommon.deviceListRelays} - {_device.Name}: Refreshing names!");

            _sdkDevice.refreshNames();

            // Inform the library the definition has changed.
            base.RaiseDefinitionChangedEvent();
        }

        #endregion

        #region -- SIMPL+ Helper Methods --

        // Apply configuration items to library.
        protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            onConsole?.Invoke($"{SOLNOTECCommon.deviceListRelays} - {_device.Name}: {action}, {stepId}");

            if (stepId == SOLNOTECCommon.setupStepId)
            {
                // Skip.
                return null;
            }

            base.ApplyConfigurationItems(action, stepId, values);

            // See if this is the last step.
            if (eDict.Count == 0)
            {
                // Setup the attibutes after settings are applied.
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

                // Inform watcher that we are ready.
                onApplied?.Invoke(this);
            }

            // Send along Errors
            return handleApplyConfigurationItemsReturn();
        }

        #endregion

        #region -- SIMPL+ Method Calls --

        public override void Update()
        {
            _sdkDevice.update();
        }

        public override void onInitialize()
        {
            _sdkDevice.updateUIInitialize();
        }

        public override void onUpdate()
        {
            _sdkDevice.updateUI();
        }

        #endregion
    }
}
