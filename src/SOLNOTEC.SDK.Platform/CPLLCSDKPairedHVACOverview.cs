/*
 * Presents a combined overview of several HVAC devices as one paired extension. The constructor
 * passes a maximum entry count, 20 by default, to a CPLLCSDKDeviceHVACOverview backend and
 * registers this class's ApplyConfigurationItems with it. Individual thermostats join later
 * through addDevice, and their readings flow in through update. The licenseApplied flag starts
 * false and is set only when the final configuration step completes. From then on, each device
 * that the backend accepts raises a fresh definition change. Devices added before that point raise
 * no event of their own. Unlike the single-device wrappers, configuration here ends without a
 * polling step.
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
** Configure a hvac overview device.
*/
namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// Wraps a generic base device instead of a typed HVAC device, because the real thermostats are
    /// attached one by one through addDevice.
    /// </summary>
    public class CPLLCSDKPairedHVACOverview : CPLLCSDKPlatformExtension
    {
        #region -- Platform Members Vars --

        // HVAC Overview Device.
        private SOLNOTECBaseDevice _device;
        /// <summary>
        /// Owns the list of attached thermostats, bounded by the maximum given at construction.
        /// </summary>
        private CPLLCSDKDeviceHVACOverview _sdkDevice;

        /// <summary>
        /// False until the final configuration step has run, and nothing in this class sets it
        /// back; addDevice checks it before announcing a definition change.
        /// </summary>
        private bool licenseApplied;

        #endregion

        #region -- Constructor --

        /*
        ** Parameterized Constructor.
        ** device = Device Object.
        ** maximum = Maximum number of entries.
        ** testing = Testing mode.
        */
        public CPLLCSDKPairedHVACOverview(CPLLCSDKPlatform owner, SOLNOTECBaseDevice device, int maximum = 20, bool testing = false)
            : base(owner, device.ID)
        {
            // Device is set on the base class, and _device keeps the same object for this class's
            // own use.
            this.Device = device;

            // Set the device.
            _device = device;

            // Set the class object.
            Base = this;
            // Base and Entity both refer to this instance, and Base is handed to the backend.
            Entity = this;

            // Set the device module name.
            _module = SOLNOTECCommon.thermostatPairedOverview;

            // Set the testing status.
            isTesting = testing;
            // The testing flag is stored on both the extension and its Settings.
            Settings.isTesting = testing;

            // Set device UX category.
            UxCategory = DeviceUxCategory.Hvac;

            // Setup the default settings.
            Settings.coverType = _device.Name;
            // The title comes from the device's own name rather than from a fixed constant, and
            // the close icon is set to home.
            Settings.uiTitle = _device.Name;
            Settings.iconClose = SOLNOTECCommon.home;
            Settings.hasAuto = false;
            Settings.isDevice = true;
            Settings.useSaveState = false;
            // The temperature scale is read from the owner once, during construction.
            Settings.tempScale = owner.tempScale;

            // Only the screen and pin prompts are enabled, and every other prompt is switched off.
            Settings.promptScreen = true;
            Settings.promptClick = false;
            Settings.promptFields = false;
            Settings.promptPin = true;

            Settings.promptAuto = false;
            Settings.promptFeedback = false;
            Settings.promptTileOnly = false;
            Settings.promptPolling = false;
            Settings.promptIcons = false;

            // Room placement is the only default turned on.
            Settings.defClick = false;
            Settings.defFeedback = false;
            Settings.defHome = false;
            Settings.defRoom = true;
            Settings.defTileOnly = false;

            // Setup the backend device.
            _sdkDevice = new CPLLCSDKDeviceHVACOverview(Base, _device, maximum);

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
            // Shares the module-and-name prefix used by the console messages below.
            return $"{SOLNOTECCommon.thermostatPairedOverview} - {_device.Name}";
        }

        #endregion

        #region -- Platform Methods --

        // Method called when an update is received from the main platform class.
        public override void updateDevice(SOLNOTECBaseDevice device)
        {
            // Only logs; _device stays the object given at construction, and per-thermostat data
            // reaches the backend through update instead.
            onConsole?.Invoke($"{SOLNOTECCommon.thermostatPairedOverview} - {_device.Name}: Update Device!");
        }

        // Method called when we need to establish this device.
        public override void Link()
        {
            // Logs the testing state before linking.
            onConsole?.Invoke($"{SOLNOTECCommon.thermostatPairedOverview} - {_device.Name}: Establishing ... {isTesting}!");

            // Setup the ID.
            _name = _device.Name;

            // Setup backend.
            _sdkDevice.onConsole = toConsole;
            // Callbacks are wired before the backend's Link so any output during linking is routed
            // through this object.
            _sdkDevice.onException = onException;
            // Runs the backend's own linking once the callbacks are in place.
            _sdkDevice.Link();
        }

        /// <summary>
        /// Attaches one thermostat to the overview, for example before configuration ends an
        /// accepted device raises nothing, while the same call after the last step raises a
        /// definition change.
        /// </summary>
        public void addDevice(CPLLCHVACDevice device)
        {
            // The null-conditional keeps a null device from failing the log line, and the device
            // is still passed on to the backend.
            onConsole?.Invoke($"{SOLNOTECCommon.thermostatPairedOverview} - {_device.Name}: Adding device: " + device?.ID + " " + licenseApplied);

            // The backend call is the left operand of &&, so it always runs and the device is
            // recorded even before licenseApplied is true.
            if (_sdkDevice.addDevice(device) && licenseApplied)
            {
                base.RaiseDefinitionChangedEvent();
            }
        }

        // Update methods.
        public void update(SOLNOTECBaseDevice device)
        {
            // Logs the ID of the reporting device, which may be null.
            onConsole?.Invoke($"{SOLNOTECCommon.thermostatPairedOverview} - {_device.Name}: Update Device: " + device?.ID);

            // Forwards any device without a type check, leaving it to the backend to match the
            // device to an entry.
            _sdkDevice.update(device);
        }

        #endregion

        #region -- SIMPL+ Helper Methods --

        // Apply configuration items to library.
        protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            // Logs the action and step for every configuration call.
            onConsole?.Invoke($"{SOLNOTECCommon.thermostatPairedOverview} - {_device.Name}: {action}, {stepId}");

            // The setup step is answered with null without reaching the base.
            if (stepId == SOLNOTECCommon.setupStepId)
            {
                // Skip.
                return null;
            }

            // After the base has applied the values, an empty eDict marks the last step, which
            // then builds actions and events, sets licenseApplied and publishes the definition.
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

                // License applied.
                licenseApplied = true;

                // Inform the library the definition has changed.
                base.RaiseDefinitionChangedEvent();

                // Wrap up.
                this.onEnd();
            }

            // Send along Errors
            return handleApplyConfigurationItemsReturn();
        }

        #endregion

        #region -- SIMPL+ Method Calls --

        public override void onInitialize()
        {
            // Sends the initial overview state through the backend.
            _sdkDevice.updateUIInitialize();
        }

        public override void onUpdate()
        {
            // Sends later overview refreshes through the backend.
            _sdkDevice.updateUI();
        }

        #endregion
    }
}
