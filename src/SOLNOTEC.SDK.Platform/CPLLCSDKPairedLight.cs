/*
 * Presents a light to the driver SDK. Unlike the other paired wrappers, its UI properties are
 * removed and its actions and events are created in the constructor. Link logs the dimmable, color
 * and color-temperature capabilities. It catches backend failures and reports them through
 * onException instead of throwing. License callbacks switch a boolean isLicensed property, and
 * Update skips the backend entirely while the extension is unlicensed. Configuration finishes with
 * backend initialization and a poll, but only when the device uses polling.
 */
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
** Configure a light.
*/
namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// Pairs a typed light model in _device with a CPLLCSDKDeviceLight backend in _sdkDevice.
    /// </summary>
    public class CPLLCSDKPairedLight : CPLLCSDKPlatformExtension
    {
        #region -- Platform Members Vars --

        // Light Device.
        private SOLNOTECLightDevice _device;
        /// <summary>
        /// Built once in the constructor; updateDevice does not rebuild it.
        /// </summary>
        private CPLLCSDKDeviceLight _sdkDevice;

        #endregion

        #region -- Constructor --

        /*
        ** Parameterized Constructor.
        ** device = Device Object.
        ** testing = Testing mode.
        */
        public CPLLCSDKPairedLight(CPLLCSDKPlatform owner, SOLNOTECLightDevice device, bool testing = false)
            : base(owner, device.ID)
        {
            // Device is set on the base class, and _device keeps the light-typed reference.
            this.Device = device;

            // Set the device.
            _device = device;

            // Set the class object.
            Base = this;
            // Base and Entity both point at this instance; the backend below is given this
            // directly.
            Entity = this;

            // Set the device module name.
            _module = SOLNOTECCommon.lightPaired;

            // Set the testing status.
            isTesting = testing;
            // The testing flag is stored on both the extension and its Settings.
            Settings.isTesting = testing;

            // Set device UX category.
            UxCategory = DeviceUxCategory.Light;

            // Setup the default settings.
            Settings.isSerial = false;

            // Actions and events are enabled, and they are created at the end of the constructor.
            Settings.hasActions = true;
            Settings.hasEvents = true;

            // UI, click, tile-only and pin are all disabled, and home and room placement both
            // default to off.
            Settings.hasUi = false;
            Settings.hasClick = false;
            Settings.hasTileOnly = false;
            Settings.hasPin = false;
            Settings.defHome = false;
            Settings.defRoom = false;

            // Click, feedback and tile-only defaults are all off.
            Settings.defClick = false;
            Settings.defFeedback = false;
            Settings.defTileOnly = false;

            // The UI properties are removed before the backend is created and registers its
            // attributes.
            this.removePropertiesUI();

            // Setup the backend device.
            _sdkDevice = new CPLLCSDKDeviceLight(this, _device);

            // Establish attributes.
            _sdkDevice.establishAttributes(this.ApplyConfigurationItems);
            // Actions and events are created right away here instead of after the last
            // configuration step.
            _sdkDevice.establishActions();
            // Events are registered immediately after the actions.
            _sdkDevice.establishEvents();
        }

        #endregion

        #region -- Platform Properties --

        #endregion

        #region -- Platform Helper Methods --

        #endregion

        #region -- ToString Method --

        public override string ToString()
        {
            // Shares the prefix used in this class's console messages.
            return $"{SOLNOTECCommon.lightPaired} - {_device.Name}";
        }

        #endregion

        #region -- Platform Methods --

        // Method called when an update is received from the main platform class.
        public override void updateDevice(SOLNOTECBaseDevice device)
        {
            // Logs before replacing the reference, so the old name is shown.
            onConsole?.Invoke($"{SOLNOTECCommon.lightPaired} - {_device.Name}: Update Device!");

            // The explicit cast throws InvalidCastException for a non-light device, and the
            // backend keeps its original device.
            _device = (SOLNOTECLightDevice)device;
        }

        // Method called when we need to establish this device.
        public override void Link()
        {
            // Logs the capability flags, and, unlike the other wrappers, this Link does not set
            // _name.
            onConsole?.Invoke($"{SOLNOTECCommon.lightPaired} - {_device.Name}: Establishing ... D: {_device.isDimmable}, C: {_device.isColor}, K: {_device.isCCT}!");

            // Setup backend.
            try
            {
                // Callbacks are assigned inside the try, before the backend's Link, so both its
                // output and a failure are reported.
                _sdkDevice.onConsole = toConsole;
                _sdkDevice.onException = onException;
                _sdkDevice.Link();
            }
            catch(Exception e)
            {
                // A linking failure is reported with its exception and goes no further than this
                // method.
                onException($"{SOLNOTECCommon.lightPaired} - Error establishing device.", e);
            }
        }

        /// <summary>
        /// Called when the license lapses; it marks the light as unlicensed.
        /// </summary>
        public override void onLicenseExpired()
        {
            // Logs the expiry before the property is changed.
            onConsole?.Invoke($"{SOLNOTECCommon.lightPaired} - {_device.Name}: License Expired ..!");

            // Clear the property.
            ((SOLNOTECProperty<bool>)this.Properties[SOLNOTECCommon.isLicensed]).Value = false;
        }

        /// <summary>
        /// Called when the license check passes; it marks the light as licensed.
        /// </summary>
        public override void onIsLicensed()
        {
            // Logs before the property is set.
            onConsole?.Invoke($"{SOLNOTECCommon.lightPaired} - {_device.Name}: Validating License Check ..!");

            // Set the property.
            ((SOLNOTECProperty<bool>)this.Properties[SOLNOTECCommon.isLicensed]).Value = true;
        }

        #endregion

        #region -- SIMPL+ Helper Methods --

        // Apply configuration items to library.
        protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            // Logs every configuration call with its action and step.
            onConsole?.Invoke($"{SOLNOTECCommon.lightPaired} - {_device.Name}: {action}, {stepId}");

            // Skip feedback.
            if (stepId == SOLNOTECCommon.setupStepId)
            {
                // Skip.
                return null;
            }

            // The base applies the values, and errors are gathered afterwards from
            // handleApplyConfigurationItemsReturn.
            base.ApplyConfigurationItems(action, stepId, values);

            // Handle last call.
            if (eDict.Count == 0 && _device.hasPolling)
            {
                // Runs only when the last step arrives and the device polls; for example, with
                // eDict empty and hasPolling false, nothing runs here and only the errors are
                // returned.
                _sdkDevice.handleInitialization();

                // The first poll follows backend initialization.
                _device.pollingUpdate();
            }

            // Send along Errors
            return handleApplyConfigurationItemsReturn();
        }

        #endregion

        #region -- SIMPL+ Method Calls --

        /// <summary>
        /// Forwards the SIMPL+ update to the backend while the extension is licensed.
        /// </summary>
        public override void Update()
        {
            // Logs the license, on and availability states on every call, including calls that are
            // then skipped.
            onConsole?.Invoke($"{SOLNOTECCommon.lightPaired} - {_device.Name}: {isLicensed}, {_device.isOn}, {_device.isAvailable}!");

            // Skip.
            if (!this.isLicensed)
            {
                // Returns before touching the backend when the extension is unlicensed.
                return;
            }

            // Try update.
            try
            {
                // The backend update runs inside a try so its failures are reported instead of
                // thrown.
                _sdkDevice.Update();
            }
            catch (Exception e)
            {
                // An update failure is reported through onException, and the call returns
                // normally.
                onException($"{SOLNOTECCommon.lightPaired} - Error updating device.", e);
            }
        }

        #endregion
    }
}
