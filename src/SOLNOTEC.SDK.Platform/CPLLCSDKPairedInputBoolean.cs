/*
 * Presents a relay input as an on/off sensor tile through the driver SDK. The constructor sets
 * sensor defaults on Settings and builds a CPLLCSDKDeviceRelay backend, registering this class's
 * ApplyConfigurationItems for its configuration steps. Link copies the name and routes backend
 * output through this object. When the last configuration step arrives, the backend retrieves
 * attributes, creates actions and events, initializes, and pushes its current state before the
 * definition is published. After that, polling starts if the device uses it. Update, onInitialize
 * and onUpdate forward to the backend.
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
** Configure a relay input boolean device.
*/
namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// Pairs a typed relay model in _device with the SDK backend in _sdkDevice.
    /// </summary>
    public class CPLLCSDKPairedInputBoolean : CPLLCSDKPlatformExtension
    {
        #region -- Platform Members Vars --

        // Input Boolean Device.
        private SOLNOTECRelayDevice _device;
        /// <summary>
        /// Built once in the constructor; updateDevice swaps _device but leaves this backend as it
        /// is.
        /// </summary>
        private CPLLCSDKDeviceRelay _sdkDevice;

        #endregion

        #region -- Constructor --

        /*
        ** Parameterized Constructor.
        ** device = Device Object.
        ** testing = Testing mode.
        */
        public CPLLCSDKPairedInputBoolean(CPLLCSDKPlatform owner, SOLNOTECRelayDevice device, bool testing = false)
            : base(owner, device.ID)
        {
            // Device is set on the base class, while _device keeps the relay-typed reference used
            // by this class.
            this.Device = device;

            // Set the device.
            _device = device;

            // Set the class object.
            Base = this;
            // Base and Entity both point at this instance, and Base is what the backend receives.
            Entity = this;

            // Set the device module name.
            _module = SOLNOTECCommon.inputBooleanPaired;

            // Set the testing status.
            isTesting = testing;
            // The testing flag is stored on both the extension and its Settings.
            Settings.isTesting = testing;

            // Set device UX category.
            UxCategory = DeviceUxCategory.Sensor;

            // Setup the default settings.
            Settings.ui = SOLNOTECCommon.onOff;
            // The auto mode flag is off for this sensor, although the auto prompts and defAuto are
            // still set below.
            Settings.hasAuto = false;
            // The input type and boolean title identify this tile as a sensor input rather than a
            // fireplace or cover.
            Settings.coverType = SOLNOTECCommon.inputType;
            Settings.uiTitle = SOLNOTECCommon.booleanTitle;
            Settings.isDevice = true;

            // The close side uses the deactivate icon and is bound to off for command and
            // feedback.
            Settings.iconClose = SOLNOTECCommon.deactivate;
            Settings.textClose = SOLNOTECCommon.hide;
            Settings.uiClose = SOLNOTECCommon.off;
            Settings.uiCloseFeedback = SOLNOTECCommon.off;
            Settings.hasClose = true;

            // The open side uses the activate icon and is bound to on for command and feedback.
            Settings.iconOpen = SOLNOTECCommon.activate;
            Settings.textOpen = SOLNOTECCommon.open;
            Settings.uiOpen = SOLNOTECCommon.on;
            Settings.uiOpenFeedback = SOLNOTECCommon.on;
            Settings.hasOpen = true;

            // Every prompt is enabled except the feedback and polling prompts.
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

            // Click, room and tile-only start enabled, while feedback and home start disabled.
            Settings.defClick = true;
            Settings.defFeedback = false;
            Settings.defHome = false;
            Settings.defRoom = true;
            Settings.defTileOnly = true;

            // The default auto action is the open value, which is bound to on above.
            Settings.defAuto = SOLNOTECCommon.open;

            // Setup the backend device.
            _sdkDevice = new CPLLCSDKDeviceRelay(Base, _device);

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
            // Shares the prefix used in this class's console messages.
            return $"{SOLNOTECCommon.inputBooleanPaired} - {_device.Name}";
        }

        #endregion

        #region -- Platform Methods --

        // Method called when an update is received from the main platform class.
        public override void updateDevice(SOLNOTECBaseDevice device)
        {
            // The log shows the name of the device being replaced, because the reassignment comes
            // after it.
            onConsole?.Invoke($"{SOLNOTECCommon.inputBooleanPaired} - {_device.Name}: Update Device!");

            // The explicit cast throws InvalidCastException if the device is not a relay device,
            // and the backend is not rebuilt.
            _device = (SOLNOTECRelayDevice)device;
        }

        // Method called when we need to establish this device.
        public override void Link()
        {
            // Logs the testing state before linking.
            onConsole?.Invoke($"{SOLNOTECCommon.inputBooleanPaired} - {_device.Name}: Establishing ... {isTesting}!");

            // The name is captured at link time only.
            _name = _device.Name;

            // Setup backend.
            _sdkDevice.onConsole = toConsole;
            // Callbacks are set before the backend's Link so linking output is already routed.
            _sdkDevice.onException = onException;
            // Links the backend after its callbacks are wired.
            _sdkDevice.Link();
        }

        #endregion

        #region -- SIMPL+ Helper Methods --

        // Apply configuration items to library.
        protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            // Logs every configuration call with its action and step.
            onConsole?.Invoke($"{SOLNOTECCommon.inputBooleanPaired} - {_device.Name}: {action}, {stepId}");

            // The setup step returns null without reaching the base.
            if (stepId == SOLNOTECCommon.setupStepId)
            {
                // Skip.
                return null;
            }

            // An empty eDict after the base call marks the final step; there, an extra backend
            // update runs after initialization, so the current input state exists before the
            // definition is raised.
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

                // Update the state.
                _sdkDevice.update();

                // Inform the library the definition has changed.
                base.RaiseDefinitionChangedEvent();

                // Wrap up.
                this.onEnd();

                // Polling starts only after onEnd has run.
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
            // Forwards the SIMPL+ update to the backend.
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
