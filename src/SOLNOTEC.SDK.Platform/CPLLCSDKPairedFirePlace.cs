/*
 * Wraps a fireplace device as a paired platform extension and presents it to the driver SDK as an
 * on/off tile. The constructor fills the shared Settings with fireplace defaults and builds a
 * CPLLCSDKDeviceFirePlace backend, passing it this class's ApplyConfigurationItems so
 * configuration steps come back here. Link copies the device name and routes the backend's console
 * and exception output through this object. When the last configuration step arrives,
 * ApplyConfigurationItems finishes the backend setup in a fixed order and publishes the new
 * definition. After that, Update, onInitialize and onUpdate forward to the backend.
 */
using System;
using System.Collections.Generic;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.Sdk.Digital.Button;
using SOLNOTEC.SDK.Definitions;

/*
** Configure a fireplace.
*/
namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// Holds a typed fireplace model in _device and the SDK backend in _sdkDevice, and the backend
    /// receives this object as its Base.
    /// </summary>
    public class CPLLCSDKPairedFirePlace : CPLLCSDKPlatformExtension
    {
        #region -- Platform Members Vars --

        // Fireplace Device.
        private SOLNOTECFirePlaceDevice _device;
        /// <summary>
        /// Created once in the constructor; updateDevice replaces _device but never rebuilds this
        /// backend.
        /// </summary>
        private CPLLCSDKDeviceFirePlace _sdkDevice;

        #endregion

        #region -- Constructor --

        /*
        ** Parameterized Constructor.
        ** device = Device Object.
        ** testing = Testing mode.
        */
        public CPLLCSDKPairedFirePlace(CPLLCSDKPlatform owner, SOLNOTECFirePlaceDevice device, bool testing = false)
            : base(owner, device.ID)
        {
            // Device goes to the base class, while _device keeps the fireplace-typed reference
            // that the rest of this class uses.
            this.Device = device;

            // Set the device.
            _device = device;

            // Set the class object.
            Base = this;
            // Base and Entity both point at this instance, and Base is what the backend is
            // constructed with below.
            Entity = this;

            // Set the device module name.
            _module = SOLNOTECCommon.fireplacePaired;

            // Set the testing status.
            isTesting = testing;
            // The testing flag is stored on the extension and on its Settings, so both report the
            // same mode.
            Settings.isTesting = testing;

            // Set device UX category.
            UxCategory = DeviceUxCategory.Fireplace;

            // Setup the default settings.
            Settings.ui = SOLNOTECCommon.onOff;
            Settings.coverType = SOLNOTECCommon.fireplaceType;
            Settings.uiTitle = SOLNOTECCommon.fireplaceTitle;
            Settings.isDevice = true;

            // The close side of the on/off control is bound to off for both command and feedback;
            // the open side below is bound to on.
            Settings.iconClose = SOLNOTECCommon.close;
            Settings.textClose = SOLNOTECCommon.hide;
            Settings.uiClose = SOLNOTECCommon.off;
            Settings.uiCloseFeedback = SOLNOTECCommon.off;
            Settings.hasClose = true;

            Settings.iconOpen = SOLNOTECCommon.open;
            Settings.textOpen = SOLNOTECCommon.open;
            Settings.uiOpen = SOLNOTECCommon.on;
            Settings.uiOpenFeedback = SOLNOTECCommon.on;
            Settings.hasOpen = true;

            // Screen, click, fields, pin, auto, auto-seconds, tile-only and icon prompts are
            // enabled; only the feedback and polling prompts are turned off.
            Settings.promptScreen = true;
            Settings.promptClick = true;
            Settings.promptFields = true;
            Settings.promptPin = true;

            Settings.promptAuto = true;
            Settings.promptAutoSeconds = true;

            Settings.promptFeedback = false;
            Settings.promptTileOnly = true;
            Settings.promptPolling = false;
            Settings.promptIcons = true;

            // Defaults start with click and room enabled, and with feedback, home and tile-only
            // disabled.
            Settings.defClick = true;
            Settings.defFeedback = false;
            Settings.defHome = false;
            Settings.defRoom = true;
            Settings.defTileOnly = false;

            Settings.defAuto = SOLNOTECCommon.open;

            Settings.useOnlyFeedback = false;
            Settings.forceFeedback = false;

            // Both flags are set because the backend creates actions and events once configuration
            // completes.
            Settings.hasActions = true;
            Settings.hasEvents = true;

            // Setup the backend device.
            _sdkDevice = new CPLLCSDKDeviceFirePlace(Base, _device);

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
            // Uses the same module-and-name prefix as every console message in this class.
            return $"{SOLNOTECCommon.fireplacePaired} - {_device.Name}";
        }

        #endregion

        #region -- Platform Methods --

        // Method called when an update is received from the main platform class.
        public override void updateDevice(SOLNOTECBaseDevice device)
        {
            onConsole?.Invoke($"{SOLNOTECCommon.fireplacePaired} - {_device.Name}: Update Device!");

            // Only the local reference changes, and the backend keeps what it was built with; the
            // explicit cast throws InvalidCastException if a non-fireplace device is passed.
            _device = (SOLNOTECFirePlaceDevice)device;
        }

        // Method called when we need to establish this device.
        public override void Link()
        {
            onConsole?.Invoke($"{SOLNOTECCommon.fireplacePaired} - {_device.Name}: Establishing ... {isTesting}!");

            // The name is captured when Link runs, so a later updateDevice does not change _name
            // until Link is called again.
            _name = _device.Name;

            // Setup backend.
            _sdkDevice.onConsole = toConsole;
            // Both callbacks are assigned before the backend's Link, so any logging or exception
            // during linking already reaches this object.
            _sdkDevice.onException = onException;
            _sdkDevice.Link();
        }

        #endregion

        #region -- SIMPL+ Helper Methods --

        // Apply configuration items to library.
        protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            onConsole?.Invoke($"{SOLNOTECCommon.fireplacePaired} - {_device.Name}: {action}, {stepId}");

            // The setup step returns null right away and never reaches the base, so it produces no
            // error report.
            if (stepId == SOLNOTECCommon.setupStepId)
            {
                // Skip.
                return null;
            }

            // The base call's return value is discarded; errors are collected afterwards by
            // handleApplyConfigurationItemsReturn, and an empty eDict afterwards marks the final
            // step.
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

                // Polling starts only after onEnd, once the definition has been published.
                if (_device.hasPolling)
                {
                    _device.pollingUpdate();
                }
            }

            // Send along Errors
            return handleApplyConfigurationItemsReturn();
        }

        #endregion

        #region -- SIMPL+ Method Calls --

        public override void Update()
        {
            // Called through the SIMPL+ layer; it forwards directly to the backend's update.
            _sdkDevice.update();
        }

        public override void onInitialize()
        {
            // Sends the initial UI state through the backend.
            _sdkDevice.updateUIInitialize();
        }

        public override void onUpdate()
        {
            // Sends later UI refreshes through the backend.
            _sdkDevice.updateUI();
        }

        #endregion
    }
}
