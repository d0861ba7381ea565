/*
 * Wires one snow-melt device into a tile UI made of reusable extensions: a screen, a PIN code, a
 * text display, start and stop buttons, and an optional enable/disable toggle. The constructor
 * builds the extensions. Link attaches their handlers and draws the first UI. The establish
 * methods register attributes, properties, actions and events with the owner. RetrieveAttributes
 * reads the configured values back. After that, update turns device state into tile properties and
 * change events. Most methods read the same owner, settings and device references and write into
 * the owner's Properties table, often inside a batched update.
 */
namespace SOLNOTEC.SDK.Device
{
    #region Using

    using Crestron.DeviceDrivers.SDK.EntityModel;
    using SOLNOTEC.BaseClass;
    using SOLNOTEC.SDK.Extension;
    using System;
    using System.Collections.Generic;

    #endregion

    public partial class CPLLCSDKDeviceSnowMelt : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
    {
        #region Constants

        /// <summary>
        /// Event identifiers for the melting state change event; establishEvents removes and
        /// recreates events under these names.
        /// </summary>
        public const string ceStarted = "ceMeltStarted";
        public const string ceStopped = "ceMeltStopped";

        /// <summary>
        /// Configuration key for the melt group number; establishAttributes writes it and
        /// RetrieveAttributes_MeltGroup reads it, so both must use this same key.
        /// </summary>
        public const string ioMeltGroup = "meltGroup";

        #endregion

        #region Delegates

        private Action<string> _onConsole;
        /// <summary>
        /// Receives an area text and the exception from every catch block in this class; the
        /// constructor seeds it from the owner.
        /// </summary>
        public Action<string, Exception> onException;
        /// <summary>
        /// Optional hook run inside establishAttributes, after the built-in attributes and before
        /// endExtension, so a caller can add its own attributes to the same configuration block.
        /// </summary>
        public Action addAttributes;

        #endregion

        #region Properties

        public Action<string> onConsole
        {
            // Console output goes through only while the owner is testing, or when there is no
            // owner, because the null case falls back to true. Link passes the raw _onConsole to
            // the extensions, bypassing this filter.
            get { return (SOLNOTECOwner?.isTesting ?? true) ? _onConsole : null; }
            set { _onConsole = value; }
        }

        #endregion

        #region Variables

        internal SOLNOTECSnowMeltDevice SOLNOTECSnowMeltDevice { get; set; }
        internal ICPLLCOwner SOLNOTECOwner { get; set; }
        internal CPLLCSDKDeviceSettings CPLLCSDKDeviceSettings { get; set; }

        private CPLLCSDKExtensionUIScreen UIScreen { get; set; }
        private CPLLCSDKExtensionUIEnableDisable UIEnableDisable { get; set; }
        private CPLLCSDKExtensionUIPinCode UIPinCode { get; set; }
        private CPLLCSDKExtensionUITextDisplay UITextDisplay { get; set; }
        private CPLLCSDKExtensionUIButton UIButtonStart { get; set; }
        private CPLLCSDKExtensionUIButton UIButtonStop { get; set; }

        private SOLNOTECChangeEvent ChangeEventForState { get; set; }

        /// <summary>
        /// Maps the device mode to its display text for LogicDeviceMode; a mode with no entry here
        /// is shown as an empty string.
        /// </summary>
        private static readonly Dictionary<SOLNOTECSnowMeltMode, string> modes = new Dictionary<SOLNOTECSnowMeltMode, string>
        {
            { SOLNOTECSnowMeltMode.off,      _localText.ls_Off },
            { SOLNOTECSnowMeltMode.idle,     _localText.ls_Ready },
            { SOLNOTECSnowMeltMode.melting,  _localText.ls_Melting },
        };

        #endregion

        #region Constructor

        public CPLLCSDKDeviceSnowMelt(ICPLLCOwner owner, SOLNOTECSnowMeltDevice device)
        {
            // If owner is null, the first statement throws before onException is assigned, so the
            // catch has no handler to report to.
            try
            {
                onException = owner.Base.onException; // reported through the owner until the caller sets its handler
                SOLNOTECSnowMeltDevice = device;
                SOLNOTECOwner = owner;
                CPLLCSDKDeviceSettings = owner.Settings;

                // The toggle exists only when the settings ask for it. Elsewhere it is accessed
                // with ?. and State falls back to true, so without a toggle the device counts as
                // enabled.
                if (CPLLCSDKDeviceSettings.hasEnableDisable)
                    UIEnableDisable = new CPLLCSDKExtensionUIEnableDisable(SOLNOTECOwner, _localText.ls_Enable, 0);

                UIScreen = new CPLLCSDKExtensionUIScreen(SOLNOTECOwner, SOLNOTECSnowMeltDevice, CPLLCSDKDeviceSettings, 10);
                UIPinCode = new CPLLCSDKExtensionUIPinCode(SOLNOTECOwner, SOLNOTECSnowMeltDevice, CPLLCSDKDeviceSettings, 20);
                UITextDisplay = new CPLLCSDKExtensionUITextDisplay(SOLNOTECOwner, _localText.ls_Ready, 30, 2);
                UIButtonStart = CreateButton(40, _localText.ls_Start, _localText.Start);
                UIButtonStop = CreateButton(41, _localText.ls_Stop, _localText.Stop);
            }
            catch (Exception e) { onException?.Invoke($"{_localText.le_Constructor}{SOLNOTECSnowMeltDevice?.Name}!", e); }
        }

        #endregion

        #region Button Helper

        private CPLLCSDKExtensionUIButton CreateButton(int index, string text, string icon)
        {
            // Every button is built active, with an action and with noAttributes set, and starts
            // out with the same string for text and uiText.
            return new CPLLCSDKExtensionUIButton(SOLNOTECOwner, null, index, new CPLLCSDKUIXButton { text = text, uiText = text, icon = icon, active = true, hasAction = true, noAttributes = true });
        }

        #endregion

        #region Logic Helper

        private string varTemperatureUnitString()
        {
            return SOLNOTECSnowMeltDevice.useFahrenheit ? _localText.Fahrenheit : _localText.Celsius;
        }

        /// <summary>
        /// Start is always yielded and Stop only when the device supports start/stop; the establish
        /// and initialize loops use this sequence.
        /// </summary>
        private IEnumerable<CPLLCSDKExtensionUIButton> varButtons()
        {
                     yield return UIButtonStart;
            if (SOLNOTECSnowMeltDevice.hasStartStop)
                 yield return UIButtonStop;
        }

        #endregion

        #region Interface ICPLLCDisposable

        public void Dispose()
        {
            UIEnableDisable?.Dispose();
            UIScreen?.Dispose();
            UIPinCode?.Dispose();
            UITextDisplay?.Dispose();

            // Buttons is a separate sequence from varButtons, and each entry is null-checked
            // before it is disposed.
            foreach (var button in Buttons)
                button?.Dispose();
        }

        #endregion

        #region Interface ICPLLCDevice

        public void Link()
        {
            try
            {
                onConsole?.Invoke($"{_localText.on_Method}{nameof(Link)}() {SOLNOTECSnowMeltDevice.Name} (isTesting: {CPLLCSDKDeviceSettings.isTesting})");

                // With a toggle, its value changes drive enableDisableUI through onEnabledChanged.
                // Without one, the enabled view is drawn at once, because nothing else would ever
                // call enableDisableUI with true here.
                if (UIEnableDisable != null)
                {
                    UIEnableDisable.onConsole = _onConsole;
                    UIEnableDisable.onException += onException;
                    UIEnableDisable.onValueChanged += onEnabledChanged;
                }
                else
                {
                    enableDisableUI(true);
                }

                UIScreen.onConsole = _onConsole;
                UIScreen.onException += onException;
                UITextDisplay.onConsole = _onConsole;
                UITextDisplay.onException += onException;
                UIPinCode.onConsole = _onConsole;
                UIPinCode.onException += onException;
                // The PIN code is linked before its lock and unlock handlers are attached, and
                // before the initial UI draw below.
                UIPinCode.Link(CPLLCSDKDeviceSettings.isTesting);
                UIPinCode.onPinLocked += onPinLocked;
                UIPinCode.onPinUnLocked += onPinUnLocked;

                LinkButton(UIButtonStart, onMeltStart);
                LinkButton(UIButtonStop, onMeltStop);

                // updateUIInitialize sets the owner's isInitialized flag, so the updateUI call
                // that follows does not initialize a second time.
                updateUIInitialize();
                updateUI();
            }
            catch (Exception e) { onException?.Invoke($"{_localText.le_Method}{SOLNOTECSnowMeltDevice.Name}!", e); }
        }

        /// <summary>
        /// Gives a button the same console and exception routing as the other extensions and makes
        /// a press run pAction.
        /// </summary>
        private void LinkButton(CPLLCSDKExtensionUIButton pButton, Action pAction)
        {
            pButton.onConsole = _onConsole;
            pButton.onException += onException;
            pButton.onButtonPressed = pAction;
        }

        public void licenseStateChanged(bool state)
        {
            // Writes the license state into the DETACHED property. This relies on
            // establishProperties having stored a SOLNOTECProperty<bool> under that name, and
            // since there is no try block, a failure here reaches the caller.
            onConsole?.Invoke($"{_localText.on_Event}{nameof(licenseStateChanged)}() {SOLNOTECSnowMeltDevice.Name} (State: {state})");
            ((SOLNOTECProperty<bool>)SOLNOTECOwner.Properties[solnotecFenverelLinkIT._TilePropertyNames.DETACHED]).Value = state;
        }

        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                onConsole?.Invoke($"{_localText.on_Method}{nameof(establishAttributes)}() {SOLNOTECSnowMeltDevice.Name} (isTesting: {SOLNOTECOwner.isTesting})");

                // All attributes are added between beginExtension and endExtension(func); func is
                // handed to endExtension to apply the collected configuration.
                SOLNOTECOwner.beginExtension(true, false);

                UIScreen.establishAttributes();
                UIPinCode.establishAttributes();
                UIEnableDisable?.establishAttributes();

                // The melt group value, minimum and maximum are cast to int before being offered
                // as a number attribute. The attribute is skipped when the device has no melt
                // group.
                if (SOLNOTECSnowMeltDevice.hasMeltGroup)
                    SOLNOTECOwner.Configuration.addNumber(ioMeltGroup, AttributeNames.MeltGroup, AttributeNames.MeltGroup, (int)SOLNOTECSnowMeltDevice.meltGroup.value, (int)SOLNOTECSnowMeltDevice.meltGroup.min, (int)SOLNOTECSnowMeltDevice.meltGroup.max, false, false);

                addAttributes?.Invoke();

                SOLNOTECOwner.endExtension(func);
            }
            catch (Exception e) { onException?.Invoke($"{_localText.le_Method}{SOLNOTECSnowMeltDevice.Name}!", e); }
        }

        /// <summary>
        /// No try block here, so exceptions reach the caller.
        /// </summary>
        public void RetrieveAttributes()
        {
            onConsole?.Invoke($"{_localText.on_Delegate}{nameof(RetrieveAttributes)}() {SOLNOTECSnowMeltDevice.Name}");
            // The PIN code attributes are read first so that hasPin is current before
            // enableDisableUI builds the header, which includes hasPin.
            UIPinCode?.retrieveAttributes();
            CPLLCSDKDeviceSettings.hasPin = UIPinCode?.hasPinCode ?? false;
            UIScreen?.retrieveAttributes();
            UIEnableDisable?.retrieveAttributes();
            // Redraws the view from the toggle state read just above, or as enabled when there is
            // no toggle.
            enableDisableUI(UIEnableDisable?.State ?? true);
            RetrieveAttributes_MeltGroup();

        }

        private void RetrieveAttributes_MeltGroup()
        {
            if (!SOLNOTECSnowMeltDevice.hasMeltGroup)
                return;

            // The stored long is cast to int. A value outside the device's range is replaced by
            // the range's current value: with min 1, max 8 and value 3, a stored 12 becomes 3,
            // while a stored 5 is kept and becomes the new value.
            int zMeltGroup_Return = (int)SOLNOTECOwner.Configuration.getLong(ioMeltGroup);
            SOLNOTECRange zMeltGroup_Range = SOLNOTECSnowMeltDevice.meltGroup;

            onConsole?.Invoke(string.Format(_localText.on_AttributeRetrieved, _localText.on_Method, SOLNOTECSnowMeltDevice.Name, zMeltGroup_Return, zMeltGroup_Range.value));

            if (zMeltGroup_Return < zMeltGroup_Range.min || zMeltGroup_Return > zMeltGroup_Range.max)
                zMeltGroup_Return = (int)zMeltGroup_Range.value;

            // The accepted number is written to the range value and then sent to the device.
            zMeltGroup_Range.value = zMeltGroup_Return;
            SOLNOTECSnowMeltDevice.setMeltGroup(zMeltGroup_Return);
        }

        public void establishProperties()
        {
            try
            {
                onConsole?.Invoke($"{_localText.on_Props}{nameof(establishProperties)}() {SOLNOTECSnowMeltDevice.Name}!");
                // Base UI and main properties are created first; the UI methods later cast entries
                // such as UI_VIEW and UI_TITLE, so those entries must exist by then.
                SOLNOTECOwner.Base.establishPropertiesUI();
                SOLNOTECOwner.Base.establishPropertiesMain();

                // DETACHED starts as true and is later overwritten by licenseStateChanged and by
                // update, which sets it from isAvailable.
                SOLNOTECOwner.Properties[solnotecFenverelLinkIT._TilePropertyNames.DETACHED] = new SOLNOTECProperty<bool>(SOLNOTECOwner, solnotecFenverelLinkIT._TilePropertyNames.DETACHED) { Value = true };

                UIEnableDisable?.establishProperties();
                UIPinCode?.establishProperties();
                UITextDisplay.establishProperties();
                foreach (var button in varButtons())
                    button.establishProperties();
            }
            catch (Exception e) { onException?.Invoke($"{_localText.le_Props}{SOLNOTECSnowMeltDevice.Name}!", e); }
        }

        public void establishActions()
        {
            onConsole?.Invoke($"{_localText.on_Actions}{nameof(establishActions)}() {SOLNOTECSnowMeltDevice.Name} (HasStartStop: {SOLNOTECSnowMeltDevice.hasStartStop})");
            UIEnableDisable?.establishActions();
            UIPinCode?.establishActions();
            // Button actions are registered only for devices with start/stop, even though
            // varButtons yields the start button either way.
            if (SOLNOTECSnowMeltDevice.hasStartStop)
                foreach (var button in varButtons())
                    button.establishActions();
        }

        public void establishEvents()
        {
            try
            {
                onConsole?.Invoke($"{_localText.on_Events}{nameof(establishEvents)}() {SOLNOTECSnowMeltDevice.Name}!");
                
                UIEnableDisable?.establishEvents();
                UIPinCode?.establishEvents();

                // Events from any earlier call are removed and the change event is cleared first,
                // so repeated calls do not leave duplicates. When events are turned off, none
                // remain and update skips the event through its ?. call.
                SOLNOTECEvent.Remove(SOLNOTECOwner, ceStarted);
                SOLNOTECEvent.Remove(SOLNOTECOwner, ceStopped);
                ChangeEventForState = null;

                if (!CPLLCSDKDeviceSettings.hasEvents)
                    return;

                if (SOLNOTECSnowMeltDevice.hasStartStop)
                    foreach (var button in varButtons())
                        button.establishEvents();

                // One change event covers both directions, started and stopped; update feeds it
                // the melting flag.
                ChangeEventForState = new SOLNOTECChangeEvent(SOLNOTECOwner, ceStarted, _localText.ceStarted, ceStopped, _localText.ceStopped);
                ChangeEventForState.onConsole = _onConsole;
                ChangeEventForState.onException = onException;
            }
            catch (Exception e) { onException?.Invoke($"{_localText.le_Events}{SOLNOTECSnowMeltDevice.Name}!", e); }
        }

        public void handleInitialization()
        {
            onConsole?.Invoke($"{_localText.on_Method}{nameof(handleInitialization)}() {SOLNOTECSnowMeltDevice.Name}");
            update();
        }

        #endregion

        #region Logic Main

        public void enableDisableUI(bool state)
        {
            onConsole?.Invoke($"{_localText.on_Method}{nameof(enableDisableUI)}() {SOLNOTECSnowMeltDevice.Name} (State: {state})");

            // Enabled shows the full control page with an empty popup; disabled shows an empty
            // page and the DeviceDisabled text as the popup.
            string zview            = state ? UIViewActive()                : UIViewDisabled();
            string zview_popup      = state ? string.Empty                  : _localText.DeviceDisabled;

            using (SOLNOTECOwner.Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                ((SOLNOTECProperty<string>)SOLNOTECOwner.Properties[_TilePropertyNames.UI_VIEW])       .Value = zview;
                ((SOLNOTECProperty<string>)SOLNOTECOwner.Properties[_TilePropertyNames.UI_VIEW_POPUP]) .Value = zview_popup;
            }

            // The list tile status is refreshed with the same state, so a disabled device shows
            // DeviceDisabled as its warning.
            ListViews(state);
        }

        private string UIViewActive()
        {
            onConsole?.Invoke($"{_localText.on_UI}{nameof(UIViewActive)}() {SOLNOTECSnowMeltDevice.Name} (hasHome: {CPLLCSDKDeviceSettings.hasHome}, hasRoom: {CPLLCSDKDeviceSettings.hasRoom}, hasTileOnly: {CPLLCSDKDeviceSettings.hasTileOnly}, hasPin: {CPLLCSDKDeviceSettings.hasPin}, hasStartStop: {SOLNOTECSnowMeltDevice.hasStartStop})");
            // The start/stop button group is added only when the device supports it; otherwise
            // that part is empty.
            string start_Stop = SOLNOTECSnowMeltDevice.hasStartStop ? CPLLCSDKUIX.uiButtonGroupBegin(18) + UIButtonStart.createUI(21) + UIButtonStop.createUI(21) + CPLLCSDKUIX.uiButtonGroupEnd(18) : string.Empty;

            return CPLLCSDKUIX.uiHeader(CPLLCSDKDeviceSettings.hasHome, CPLLCSDKDeviceSettings.hasRoom, false, CPLLCSDKDeviceSettings.hasTileOnly, CPLLCSDKDeviceSettings.hasPin)
                + CPLLCSDKUIX.uiPageBegin(_localText.UIControl)
                + UIPinCode?.createUI(15)
                + CPLLCSDKUIX.uiControlGroupBegin(_localText.UIActions, 12)
                + UITextDisplay.createUI(15)
                + start_Stop
                + CPLLCSDKUIX.uiControlGroupEnd(12)
                + CPLLCSDKUIX.uiPageEnd()
                + CPLLCSDKUIX.uiFooter();
        }

        private string UIViewDisabled()
        {
            onConsole?.Invoke($"{_localText.on_UI}{nameof(UIViewDisabled)}() {SOLNOTECSnowMeltDevice.Name}");
            return CPLLCSDKUIX.uiHeader(CPLLCSDKDeviceSettings.hasHome, CPLLCSDKDeviceSettings.hasRoom)
                + CPLLCSDKUIX.uiPageBegin(_localText.UIControl)
                + CPLLCSDKUIX.uiPageEnd()
                + CPLLCSDKUIX.uiFooter();
        }

        private void ListViews(bool state)
        {
            string zStatus  = state ? LogicDeviceStatus()                          : _localText.DeviceDisabled;
            // The icon reflects the melting flag alone, whatever the mode or the enabled state.
            var zIcon       = SOLNOTECSnowMeltDevice.isMelting
                            ? CPLLCSDKDeviceSettings.iconClose
                            : CPLLCSDKDeviceSettings.iconOpen;

            onConsole?.Invoke($"{_localText.on_Method}{nameof(ListViews)}() {SOLNOTECSnowMeltDevice.Name} (Warning: {zStatus}, Icon: {zIcon})");

            using (SOLNOTECOwner.Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                ((SOLNOTECProperty<string>)SOLNOTECOwner.Properties[_TilePropertyNames.UI_VARIANT])    .Value = zIcon;
                ((SOLNOTECProperty<string>)SOLNOTECOwner.Properties[_TilePropertyNames.UI_TITLE])      .Value = CPLLCSDKDeviceSettings.uiTitle;
                ((SOLNOTECProperty<string>)SOLNOTECOwner.Properties[_TilePropertyNames.UI_WARNING])    .Value = zStatus;
                ((SOLNOTECProperty<string>)SOLNOTECOwner.Properties[_TilePropertyNames.UI_WARNING_POPUP])  .Value = zStatus;
            }
        }

        private string LogicDeviceMode()
        {
            // Availability is checked before the mode, so an unavailable device always reads
            // DeviceNotAvailable.
            if (!SOLNOTECSnowMeltDevice.isAvailable)
                return _localText.DeviceNotAvailable;

            string zMode;
            if (!modes.TryGetValue(SOLNOTECSnowMeltDevice.mode, out zMode))
                return string.Empty;

            return zMode;
        }

        private string LogicDeviceStatus()
        {
            string zMode = LogicDeviceMode();
            // Slab temperature is appended only for an available device that has a slab sensor.
            // For example, mode text plus slabTemp 2 and the Celsius unit are formatted through
            // DeviceStatusSlab; otherwise the mode text alone is returned.
            if (SOLNOTECSnowMeltDevice.isAvailable && SOLNOTECSnowMeltDevice.hasSlabTemp)
                return string.Format(_localText.DeviceStatusSlab, zMode, SOLNOTECSnowMeltDevice.slabTemp, varTemperatureUnitString());

            return zMode;
        }

        #endregion

        #region Logic Update

        public void update()
        {
            onConsole?.Invoke($"{_localText.on_Method}status {SOLNOTECSnowMeltDevice.Name}, Mode: {SOLNOTECSnowMeltDevice.mode}, Temp: {SOLNOTECSnowMeltDevice.slabTemp}, Outdoor: {SOLNOTECSnowMeltDevice.outdoorTemp}");

            // Nothing is pushed while the base has an error, the owner is initializing or the
            // owner is unlicensed; the log line above is still written.
            if (SOLNOTECOwner.Base._hasError || SOLNOTECOwner.initializing || !SOLNOTECOwner.isLicensed)
                return;

            try
            {
                using (SOLNOTECOwner.Base.PropertyChangeTracker.StartBatchedUpdate())
                {
                    ((SOLNOTECProperty<bool>)SOLNOTECOwner.Properties[solnotecFenverelLinkIT._TilePropertyNames.DETACHED]).Value = SOLNOTECSnowMeltDevice.isAvailable;

                    // A sensor the device does not have yields an empty line, so the display
                    // always gets three parts: mode, slab and outdoor.
                    var zSlabTemp_Text = SOLNOTECSnowMeltDevice.hasSlabTemp ? string.Format(_localText.slabTemp, SOLNOTECSnowMeltDevice.slabTemp, varTemperatureUnitString()) : string.Empty;
                    var zOutdoorTemp_Text = SOLNOTECSnowMeltDevice.hasOutdoorTemp ? string.Format(_localText.outdoorTemp, SOLNOTECSnowMeltDevice.outdoorTemp, varTemperatureUnitString()) : string.Empty;
                    UITextDisplay.setText(LogicDeviceMode(), zSlabTemp_Text, zOutdoorTemp_Text);

                    updateButtons();
                }

                // The tile status and icon are written after the batch, using the toggle state, or
                // enabled when there is no toggle.
                ListViews(UIEnableDisable?.State ?? true);

                // The change event is fed only while the mode isn't off, so switching to off
                // passes nothing to the event.
                if (SOLNOTECSnowMeltDevice.mode != SOLNOTECSnowMeltMode.off)
                    ChangeEventForState?.Update(SOLNOTECSnowMeltDevice.isMelting);
            }
            catch (Exception e) { onException?.Invoke($"{_localText.le_Method}{SOLNOTECSnowMeltDevice.Name}!", e); }
        }

        private void updateButtons()
        {
            if (!SOLNOTECSnowMeltDevice.hasStartStop)
                return;

            // Both buttons stay visible. Start is enabled when the device is available and not
            // melting; Stop is enabled when the device is available and reports isEnabled.
            bool zEnabled = SOLNOTECSnowMeltDevice.isAvailable;
            // Each button keeps its current text and icon.
            UIButtonStart.updateUI(UIButtonStart.Value.text, UIButtonStart.Value.icon, true, zEnabled && !SOLNOTECSnowMeltDevice.isMelting);
            UIButtonStop.updateUI(UIButtonStop.Value.text, UIButtonStop.Value.icon, true, zEnabled && SOLNOTECSnowMeltDevice.isEnabled);
        }

        public void updateUIInitialize()
        {
            onConsole?.Invoke($"{_localText.on_Method}{nameof(updateUIInitialize)}() {SOLNOTECSnowMeltDevice.Name} ({CPLLCSDKDeviceSettings.uiTitle})");

            using (SOLNOTECOwner.Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                ((SOLNOTECProperty<string>)SOLNOTECOwner.Properties[_TilePropertyNames.UI_TITLE]).Value = CPLLCSDKDeviceSettings.uiTitle;

                UIEnableDisable?.initializeUI();
                UIPinCode?.initializeUI();
                UITextDisplay.initializeUI();
                foreach (var button in varButtons())
                    button.initializeUI();
                updateButtons();
            }

            ListViews(UIEnableDisable?.State ?? true);
            // Marks the owner initialized so that updateUI does not call this again.
            SOLNOTECOwner.isInitialized = true;
        }

        public void updateUI()
        {
            try
            {
                onConsole?.Invoke($"{_localText.on_UpdateUI}{nameof(updateUI)}() {SOLNOTECSnowMeltDevice.Name} (Error: {SOLNOTECOwner.Base._hasError}, isInitializing: {SOLNOTECOwner.initializing}, isLicensed: {SOLNOTECOwner.isLicensed}, isEnabled: {SOLNOTECOwner.isEnabled})");

                // Same guard as update: no drawing on error, during initialization or without a
                // license.
                if (SOLNOTECOwner.Base._hasError || SOLNOTECOwner.initializing || !SOLNOTECOwner.isLicensed)
                    return;

                if (!SOLNOTECOwner.isInitialized)
                    updateUIInitialize();

                using (SOLNOTECOwner.Base.PropertyChangeTracker.StartBatchedUpdate())
                {
                    // After initialization only the PIN code part is refreshed here; device state
                    // reaches the tile through update.
                    UIPinCode?.updateUI();
                }
            }
            catch (Exception e) { onException?.Invoke($"{_localText.le_UpdateUI}{SOLNOTECSnowMeltDevice.Name}!", e); }
        }

        #endregion

        #region Event Buttons / Input

        private void onEnabledChanged(bool b)
        {
            onConsole?.Invoke($"{_localText.on_Event}{nameof(onEnabledChanged)}() {SOLNOTECSnowMeltDevice.Name} (Value: {b})");
            enableDisableUI(b);
        }

        private void onPinLocked()
        {
            onConsole?.Invoke($"{_localText.on_Event}{nameof(onPinLocked)}() {SOLNOTECSnowMeltDevice.Name}");
            // Both lock and unlock only copy the PIN code's hasPinCode into the settings; the
            // header picks it up the next time the view is built.
            CPLLCSDKDeviceSettings.hasPin = UIPinCode.hasPinCode;
        }

        private void onPinUnLocked()
        {
            onConsole?.Invoke($"{_localText.on_Event}{nameof(onPinUnLocked)}() {SOLNOTECSnowMeltDevice.Name}");
            CPLLCSDKDeviceSettings.hasPin = UIPinCode.hasPinCode;
        }

        private void onMeltStart()
        {
            // Button presses go straight to the device; the UI changes only when a later update
            // reports the new state.
            SOLNOTECSnowMeltDevice.setStart();
        }

        private void onMeltStop()
        {
            SOLNOTECSnowMeltDevice.setStop();
        }

        #endregion
    }
}
