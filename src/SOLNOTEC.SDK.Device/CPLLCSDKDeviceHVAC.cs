using System;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// SOLNOTEC SDK thermostat container: one <see cref="CPLLCSDKExtensionUIHVAC"/> (setpoints, modes, fan, swing,
    /// smart, sync, slab) with the screen and PIN controls, shown on the tile and the page of the device.
    /// </summary>
    public class CPLLCSDKDeviceHVAC : ICPLLCDevice, ICPLLCDeviceExtension
    {
        #region Fields
        private Action<string> consoleAction;                       // The console message handler
        /// <summary>
        /// The action taken when an exception is reported
        /// </summary>
        public Action<string, Exception> onException;
        private readonly ICPLLCOwner owner;                         // The driver container
        private readonly CPLLCSDKDeviceSettings settings;           // The settings data
        private readonly CPLLCHVACDevice device;                    // The device
        private readonly CPLLCSDKExtensionUIScreen screen;          // The screen display control
        private readonly CPLLCSDKExtensionUIPinCode pinCode;        // The PIN control
        private readonly CPLLCSDKExtensionUIHVAC hvac;              // The thermostat control
        #endregion                                                  // Fields
        #region Constructors
        /// <summary>
        /// SOLNOTEC thermostat container constructor
        /// </summary>
        /// <param name="owner">The SOLNOTEC SDK Driver Container.</param>
        /// <param name="device">The <c>CPLLCHVACDevice</c> to control.</param>
        public CPLLCSDKDeviceHVAC(ICPLLCOwner owner, CPLLCHVACDevice device)
        {
            this.owner = owner;
            this.device = device;
            settings = owner.Settings;
            screen = new CPLLCSDKExtensionUIScreen(owner, device, settings, 10);
            pinCode = new CPLLCSDKExtensionUIPinCode(owner, device, settings, 20);
            hvac = new CPLLCSDKExtensionUIHVAC(owner, device, settings, 40, false);
        }
        #endregion                                                  // Constructors
        #region Access Methods
        /// <summary>
        /// Gets or sets the console handler (null unless testing)
        /// </summary>
        public Action<string> onConsole
        {
            get { return (owner?.isTesting ?? true) ? consoleAction : null; }
            set { consoleAction = value; }
        }
        #endregion                                                  // Access Methods
        #region ICPLLCDevice Members
        /// <summary>
        /// Disposes the controls
        /// </summary>
        public void Dispose()
        {
            screen.Dispose();
            pinCode.Dispose();
            hvac.Dispose();
        }

        /// <summary>
        /// Connects the controls' events
        /// </summary>
        public void Link()
        {
            onConsole?.Invoke($"HVAC: {device.Name} Link (testing {settings.isTesting})");
            screen.onConsole = consoleAction;
            screen.onException = onException;
            pinCode.onConsole = consoleAction;
            pinCode.onException = onException;
            pinCode.Link(settings.isTesting);
            pinCode.onPinLocked = pinCode.onPinUnLocked = () => settings.hasPin = pinCode.hasPinCode;
            hvac.onConsole = consoleAction;
            hvac.onException = onException;
            hvac.onButtonPressed = () => pinCode.timerExtend();                         // A command keeps the PIN open
            hvac.onStateChanged = (icon, label) => { if (CPLLCSDKDeviceUI.canShow(owner)) CPLLCSDKDeviceUI.show(owner, icon, label); };
            hvac.Link(settings.isTesting);
        }

        /// <summary>
        /// Establishes the configuration items of the screen, PIN and thermostat
        /// </summary>
        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                onConsole?.Invoke($"HVAC: {device.Name} establishAttributes (testing {owner.isTesting})");
                owner.beginExtension(true, false);
                screen.establishAttributes();
                pinCode.establishAttributes();
                hvac.establishAttributes();
                owner.endExtension(func);
            }
            catch (Exception e)
            {
                onException?.Invoke($"HVAC: {device.Name} establishAttributes", e);
            }
        }

        /// <summary>
        /// Reads the applied configuration items
        /// </summary>
        public void RetrieveAttributes()
        {
            onConsole?.Invoke($"HVAC: {device.Name} RetrieveAttributes");
            pinCode.retrieveAttributes();
            settings.hasPin = pinCode.hasPinCode;
            screen.retrieveAttributes();
            hvac.retrieveAttributes();
        }

        /// <summary>
        /// Establishes the standard UI properties and those of the controls
        /// </summary>
        public void establishProperties()
        {
            try
            {
                onConsole?.Invoke($"HVAC: {device.Name} establishProperties");
                owner.Base.establishPropertiesUI();
                owner.Base.establishPropertiesMain();
                pinCode.establishProperties();
                hvac.establishProperties();
            }
            catch (Exception e)
            {
                onException?.Invoke($"HVAC: {device.Name} establishProperties", e);
            }
        }

        /// <summary>
        /// Establishes the actions of the controls
        /// </summary>
        public void establishActions()
        {
            onConsole?.Invoke($"HVAC: {device.Name} establishActions");
            pinCode.establishActions();
            hvac.establishActions();
        }

        /// <summary>
        /// Establishes the events of the controls (the thermostat's only when Settings.hasEvents)
        /// </summary>
        public void establishEvents()
        {
            onConsole?.Invoke($"HVAC: {device.Name} establishEvents (events {settings.hasEvents})");
            pinCode.establishEvents();
            if (settings.hasEvents)
            {
                hvac.establishEvents();
            }
        }

        /// <summary>
        /// Handles the initialization: reads the device values
        /// </summary>
        public void handleInitialization()
        {
            onConsole?.Invoke($"HVAC: {device.Name} handleInitialization");
            hvac.updateDeviceValues();
        }
        #endregion                                                  // ICPLLCDevice Members
        #region Device Extension Methods
        /// <summary>
        /// Updates the user interface
        /// </summary>
        public void update() => updateUI();

        /// <summary>
        /// Writes the page and initializes the controls
        /// </summary>
        public void updateUIInitialize()
        {
            onConsole?.Invoke($"HVAC: {device.Name} updateUIInitialize {settings.uiTitle}");
            using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                pinCode.initializeUI();
                hvac.initializeUI();
            }
            CPLLCSDKDeviceUI.initialize(owner,
                CPLLCSDKUIX.uiHeader(settings.hasHome, settings.hasRoom, settings.hasClick, settings.hasTileOnly, settings.hasPin)
                + CPLLCSDKUIX.uiPageBegin(p.ez(51347177), true)
                + pinCode.createUI(15)
                + hvac.createUI(12)
                + CPLLCSDKUIX.uiPageEnd()
                + CPLLCSDKUIX.uiFooter(string.Empty));
        }

        /// <summary>
        /// Shows the device values (none while in error, configuring or unlicensed)
        /// </summary>
        public void updateUI()
        {
            try
            {
                onConsole?.Invoke($"HVAC: {device.Name} updateUI (error {owner.Base._hasError}) (initializing {owner.initializing}) (licensed {owner.isLicensed})");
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
                    if (settings.isDevice)
                    {
                        hvac.updateDeviceValues();
                    }
                    hvac.updateUI(true, true);                                          // Raises onStateChanged: the tile
                }
            }
            catch (Exception e)
            {
                onException?.Invoke($"HVAC: {device.Name} updateUI", e);
            }
        }
        #endregion                                                  // Device Extension Methods
    }
}
