using System;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// SOLNOTEC SDK button list container: N named buttons (<see cref="CPLLCSDKExtensionUIButtonList"/>) with the
    /// enable/disable, screen and PIN controls. A press calls <see cref="onButtonPressed"/> with the button's index.
    /// </summary>
    public class CPLLCSDKDeviceButtonList : ICPLLCDevice, ICPLLCDeviceExtension
    {
        #region Fields
        private Action<string> consoleAction;                               // The console message handler
        /// <summary>
        /// The action taken when an exception is reported
        /// </summary>
        public Action<string, Exception> onException;
        /// <summary>
        /// The action taken when a button is pressed (licensed, device mode), with its index
        /// </summary>
        public Action<int> onButtonPressed;
        private readonly ICPLLCOwner owner;                                 // The driver container
        private readonly CPLLCSDKDeviceSettings settings;                   // The settings data
        private readonly SOLNOTECListButtonsDevice device;                  // The device
        private readonly CPLLCSDKExtensionUIEnableDisable enableDisable;    // The enable/disable control
        private readonly CPLLCSDKExtensionUIScreen screen;                  // The screen display control
        private readonly CPLLCSDKExtensionUIPinCode pinCode;                // The PIN control
        /// <summary>
        /// The button list control
        /// </summary>
        protected CPLLCSDKExtensionUIButtonList _list;
        #endregion                                                          // Fields
        #region Constructors
        /// <summary>
        /// SOLNOTEC button list container constructor
        /// </summary>
        /// <param name="owner">The SOLNOTEC SDK Driver Container.</param>
        /// <param name="device">The <c>SOLNOTECListButtonsDevice</c> to control.</param>
        /// <param name="item">The name of one button.</param>
        /// <param name="number">The number of buttons.</param>
        public CPLLCSDKDeviceButtonList(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10)
        {
            this.owner = owner;
            this.device = device;
            settings = owner.Settings;
            if (settings.hasEnableDisable)
            {
                enableDisable = new CPLLCSDKExtensionUIEnableDisable(owner, "Disable Device", 0);
            }
            screen = new CPLLCSDKExtensionUIScreen(owner, device, settings, 10);
            pinCode = new CPLLCSDKExtensionUIPinCode(owner, device, settings, 20);
            _list = newList(item, number);
        }

        /// <summary>
        /// Creates the button list control (called by the constructor)
        /// </summary>
        protected virtual CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            return new CPLLCSDKExtensionUIButtonList(owner, settings.coverType, 100, item, number);
        }
        #endregion                                                          // Constructors
        #region Access Methods
        /// <summary>
        /// Gets or sets the console handler (null unless testing)
        /// </summary>
        public Action<string> onConsole
        {
            get { return (owner?.isTesting ?? true) ? consoleAction : null; }
            set { consoleAction = value; }
        }

        /// <summary>
        /// Sets the names of the values configured for each button
        /// </summary>
        public string[] Parameters { set { _list.Parameters = value; } }

        /// <summary>
        /// Sets the help text of the value items
        /// </summary>
        public string Example { set { _list.Example = value; } }

        /// <summary>
        /// Gets the configured values of a button
        /// </summary>
        public string[] getValues(int index) => _list.getValues(index);

        /// <summary>
        /// Presses a named button
        /// </summary>
        public void press(int index) => _list.press(index);

        protected SOLNOTECListButtonsDevice getDevice() => device;

        protected ICPLLCOwner uiOwner() => owner;

        protected CPLLCSDKDeviceSettings deviceSettings() => settings;
        #endregion                                                          // Access Methods
        #region ICPLLCDevice Members
        /// <summary>
        /// Disposes the controls
        /// </summary>
        public void Dispose()
        {
            enableDisable?.Dispose();
            screen.Dispose();
            pinCode.Dispose();
            _list.Dispose();
        }

        /// <summary>
        /// Connects the controls' events
        /// </summary>
        public void Link()
        {
            try
            {
                onConsole?.Invoke($"BUTTONS: {device.Name} Link (testing {settings.isTesting})");
                if (enableDisable != null)
                {
                    enableDisable.onConsole = consoleAction;
                    enableDisable.onException = onException;
                    enableDisable.onValueChanged = enableDisableUI;
                }
                screen.onConsole = consoleAction;
                screen.onException = onException;
                pinCode.onConsole = consoleAction;
                pinCode.onException = onException;
                pinCode.Link(settings.isTesting);
                pinCode.onPinLocked = pinCode.onPinUnLocked = () => settings.hasPin = pinCode.hasPinCode;
                _list.onConsole = consoleAction;
                _list.onException = onException;
                _list.onButtonPressed = buttonPressed;
                _list.Link(settings.isTesting);
            }
            catch (Exception e)
            {
                onException?.Invoke($"BUTTONS: {device.Name} Link", e);
            }
        }

        /// <summary>
        /// Establishes the configuration items: screen, PIN, button names and values, enable/disable
        /// </summary>
        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                onConsole?.Invoke($"BUTTONS: {device.Name} establishAttributes (testing {owner.isTesting})");
                owner.beginExtension(true, false);
                screen.establishAttributes();
                pinCode.establishAttributes();
                _list.establishAttributes();
                enableDisable?.establishAttributes();
                owner.endExtension(func);
            }
            catch (Exception e)
            {
                onException?.Invoke($"BUTTONS: {device.Name} establishAttributes", e);
            }
        }

        /// <summary>
        /// Reads the applied configuration items and shows the page
        /// </summary>
        public void RetrieveAttributes()
        {
            onConsole?.Invoke($"BUTTONS: {device.Name} RetrieveAttributes");
            pinCode.retrieveAttributes();
            settings.hasPin = pinCode.hasPinCode;
            screen.retrieveAttributes();
            _list.retrieveAttributes();
            enableDisable?.retrieveAttributes();
            enableDisableUI(enableDisable?.State ?? true);
        }

        /// <summary>
        /// Establishes the standard UI properties and those of the controls
        /// </summary>
        public void establishProperties()
        {
            try
            {
                onConsole?.Invoke($"BUTTONS: {device.Name} establishProperties");
                owner.Base.establishPropertiesUI();
                owner.Base.establishPropertiesMain();
                enableDisable?.establishProperties();
                pinCode.establishProperties();
                _list.establishProperties();
            }
            catch (Exception e)
            {
                onException?.Invoke($"BUTTONS: {device.Name} establishProperties", e);
            }
        }

        /// <summary>
        /// Establishes the actions of the controls
        /// </summary>
        public void establishActions()
        {
            onConsole?.Invoke($"BUTTONS: {device.Name} establishActions");
            enableDisable?.establishActions();
            pinCode.establishActions();
            _list.establishActions();
        }

        /// <summary>
        /// Establishes the events of the controls (the buttons' only when Settings.hasEvents)
        /// </summary>
        public void establishEvents()
        {
            onConsole?.Invoke($"BUTTONS: {device.Name} establishEvents (events {settings.hasEvents})");
            enableDisable?.establishEvents();
            pinCode.establishEvents();
            if (settings.hasEvents)
            {
                _list.establishEvents();
            }
        }

        /// <summary>
        /// Handles the initialization
        /// </summary>
        public void handleInitialization()
        {
            onConsole?.Invoke($"BUTTONS: {device.Name} handleInitialization");
        }
        #endregion                                                          // ICPLLCDevice Members
        #region Device Extension Methods
        /// <summary>
        /// Writes the page: the buttons when enabled, an empty page when disabled
        /// </summary>
        public void enableDisableUI(bool state)
        {
            onConsole?.Invoke($"BUTTONS: {device.Name} enableDisableUI ({state})");
            using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                ((SOLNOTECProperty<string>)owner.Properties[p.ez(51347056)]).Value =
                    CPLLCSDKUIX.uiHeader(settings.hasHome, settings.hasRoom, state && settings.hasClick, state && settings.hasTileOnly, state && settings.hasPin)
                    + CPLLCSDKUIX.uiPageBegin(p.ez(51347177), true)
                    + (state ? pinCode.createUI(15) + _list.createUI(12) : string.Empty)
                    + CPLLCSDKUIX.uiPageEnd()
                    + CPLLCSDKUIX.uiFooter(string.Empty);
                ((SOLNOTECProperty<string>)owner.Properties[p.ez(51347223)]).Value = settings.uiTitle;
            }
            CPLLCSDKDeviceUI.show(owner, settings.iconClose, state ? settings.uiTitle : "Disabled");
        }

        /// <summary>
        /// Updates the user interface
        /// </summary>
        public void update() => updateUI();

        /// <summary>
        /// Initializes the controls
        /// </summary>
        public void updateUIInitialize()
        {
            onConsole?.Invoke($"BUTTONS: {device.Name} updateUIInitialize {settings.uiTitle}");
            using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                enableDisable?.initializeUI();
                pinCode.initializeUI();
                _list.initializeUI();
            }
            owner.isInitialized = true;
        }

        /// <summary>
        /// Updates the controls (none while in error, configuring or unlicensed)
        /// </summary>
        public void updateUI()
        {
            try
            {
                onConsole?.Invoke($"BUTTONS: {device.Name} updateUI (error {owner.Base._hasError}) (initializing {owner.initializing}) (licensed {owner.isLicensed})");
                if (!CPLLCSDKDeviceUI.canShow(owner))
                {
                    return;
                }
                if (!owner.isInitialized)
                {
                    updateUIInitialize();
                }
                using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
                {
                    pinCode.updateUI(true, true);
                    _list.updateUI(true, true);
                }
            }
            catch (Exception e)
            {
                onException?.Invoke($"BUTTONS: {device.Name} updateUI", e);
            }
        }

        /// <summary>
        /// Called when a button is pressed: keeps the PIN open and sends the press (licensed, device mode)
        /// </summary>
        private void buttonPressed(int index)
        {
            onConsole?.Invoke($"BUTTONS: {device.Name} pressed {index} (licensed {owner.isLicensed}) (device {settings.isDevice})");
            pinCode.timerExtend();
            if (owner.isLicensed && settings.isDevice)
            {
                onButtonPressed?.Invoke(index);
            }
        }
        #endregion                                                          // Device Extension Methods
    }
}
