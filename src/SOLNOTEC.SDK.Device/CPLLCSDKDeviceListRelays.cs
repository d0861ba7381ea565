/*
 * Drives a configurable list of relays as one extension device. The constructor builds the UI
 * helper components, Link wires their callbacks back into this class, and the host then calls
 * establishAttributes, RetrieveAttributes, establishProperties, establishActions and
 * establishEvents to register and read configuration. Relay objects arrive later through setRelay
 * and setSubRelays. List button presses come back through commandSend and commandSubList: in
 * device mode they switch real relays on the thread pool, otherwise they only change UI state. An
 * optional thermostat sensor can switch one heat relay and one cool relay from its setpoints, a
 * standby toggle and an enable/disable switch change the tile, and most state changes end in
 * relaysStatusProcess, which rewrites the tile icon and label properties on the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using SOLNOTEC.SDK.Extension;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Newtonsoft.Json;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Relay slots are 0-based rows of the list extension. The heat and cool relay settings and
    /// hvacProcessRelay use 1-based relay numbers, where 0 means no relay.
    /// </summary>
    public class CPLLCSDKDeviceListRelays : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
    {
        // variables

        private Action<string> _onConsole;
        /// <summary>
        /// Receives setup, linking and command errors with a context message. The constructor
        /// starts it as the owner's handler, and Link passes it on to each UI component.
        /// </summary>
        public Action<string, Exception> onException;

        /// <summary>
        /// Invoked inside establishAttributes after the screen, PIN and prompt attributes and
        /// before the list's, so a caller can register extra configuration items within the same
        /// beginExtension/endExtension pair.
        /// </summary>
        public Action addAttributes;
        /// <summary>
        /// Raised with the row index and the original command string after a command was handled,
        /// both for linked relays and for rows simulated without a device.
        /// </summary>
        public Action<int, string> onCommand;

        /// <summary>
        /// Raised with the row index and the list's run minutes just before a relay is switched on,
        /// and only when the list has timers.
        /// </summary>
        public Action<int, long> onRunTime;
        /// <summary>
        /// Raised on a thread-pool thread when the standby toggle changes in device mode. Outside
        /// device mode the standby change event fires instead.
        /// </summary>
        public Action<bool> onStandby;

        private SOLNOTEC.BaseClass.SOLNOTECBaseDevice _device;

        private ICPLLCOwner _owner;
        private CPLLCSDKDeviceSettings _settings;

        private CPLLCSDKExtensionUIScreen _uiScreen;

        private CPLLCSDKExtensionUIEnableDisable _uiEnableDisable;
        private CPLLCSDKExtensionUIPinCode _uiPinCode;
        private CPLLCSDKExtensionUIPrompts _uiPrompts;
        private CPLLCSDKExtensionUIListRelays _uiList;
        private CPLLCSDKExtensionUIHVAC _uiHVAC;
        private CPLLCSDKExtensionUIToggleSwitch _uiStandby;

        private SOLNOTECChangeEvent _uiEventStandby;

        /// <summary>
        /// Linked relay per 0-based row, sized from the list's item count. A slot stays null until
        /// setRelay fills it, and commandSend treats null rows as simulated when not in device
        /// mode.
        /// </summary>
        private SOLNOTEC.BaseClass.SOLNOTECRelayDevice[] _relay;
        /// <summary>
        /// Sub-relays per row index, stored with nulls removed. setSubRelays replaces the whole
        /// list for a row.
        /// </summary>
        private readonly Dictionary<int, List<SOLNOTEC.BaseClass.SOLNOTECRelayDevice>> _relaySub = new Dictionary<int, List<SOLNOTEC.BaseClass.SOLNOTECRelayDevice>>();
        /// <summary>
        /// Guards _relaySub, the per-row pulse timers in _cycle and the HVAC timer.
        /// </summary>
        private readonly object _relayLock = new object();
        /// <summary>
        /// Holds at most one pending pulse timer per row. commandCycleStop disposes and clears a
        /// slot before any new command on that row, so an ON or OFF cancels a pulse that is still
        /// waiting to switch the relay back on.
        /// </summary>
        private SOLNOTEC.Support.SOLNOTECTimer[] _cycle;
        /// <summary>
        /// Delay passed to every cycle timer. RetrieveAttributes keeps it within 1..300 and falls
        /// back to 5.
        /// </summary>
        private int CycleMinimum = 5;

        private SOLNOTEC.BaseClass.CPLLCHVACDevice _hvacSensor;
        /// <summary>
        /// Full mode set copied from the sensor at construction. hvacResetModes rebuilds the
        /// sensor's own mode dictionary from this copy, so a mode disabled earlier can return once
        /// it is re-enabled.
        /// </summary>
        private Dictionary<string, string> _hvacModes;
        private bool _hvacEnabled = false;
        /// <summary>
        /// 1-based relay numbers for the heat (low) and cool (high) outputs, or 0 when none is
        /// configured.
        /// </summary>
        private int _hvacLowRelay;
        private int _hvacHighRelay;

        /// <summary>
        /// Whether heat and cool mode were active on the previous thermostat pass. hvacProcessRelay
        /// uses this to switch a relay off once when its mode is left.
        /// </summary>
        private bool _hvacLowState;
        private bool _hvacHighState;
        /// <summary>
        /// Delay timer restarted by each mode change from the HVAC UI. Its elapsed handler runs a
        /// full update.
        /// </summary>
        private SOLNOTEC.Support.SOLNOTECTimer _hvacCycle;

        /// <summary>
        /// Serializes thermostat passes, which can start from the HVAC timer and from thread-pool
        /// command handling.
        /// </summary>
        private readonly object _hvacLock = new object();
        /// <summary>
        /// Names set through setDeviceName, keyed by 0-based row and trimmed; an empty name removes
        /// the entry. Guarded by _deviceNameLock together with _deviceNamesDirty.
        /// </summary>
        private readonly Dictionary<int, string> _deviceNames = new Dictionary<int, string>();
        private readonly object _deviceNameLock = new object();
        /// <summary>
        /// Set by RetrieveAttributes and never cleared here. As a result, refreshNames does nothing
        /// until attributes have been read once, and after that it reapplies the names on every
        /// call.
        /// </summary>
        private bool _deviceNamesDirty;

        /// <summary>
        /// item names the list entries, and number is passed to the list extension as its size. The
        /// relay and timer arrays then take their length from uiList.getCount(). Passing a sensor
        /// adds the HVAC section and thermostat control.
        /// </summary>
        public CPLLCSDKDeviceListRelays(ICPLLCOwner owner, SOLNOTEC.BaseClass.SOLNOTECBaseDevice device, string item, int number = 48, SOLNOTEC.BaseClass.CPLLCHVACDevice sensor = null)
        {
            // This check sits outside the try, so a blank item throws to the caller, while later
            // setup failures are only reported through onException.
            if (string.IsNullOrWhiteSpace(item))
                throw new ArgumentException("Device item is null or empty", "item");

            try
            {
                // set up

                onException = owner.Base.onException; // reported through the owner until the caller sets its handler
                Device = device;
                Owner = owner;
                Settings = owner.Settings;

                // sensor

                _hvacSensor = sensor;

                // ui

                if (Settings.hasEnableDisable)
                    uiEnableDisable = new CPLLCSDKExtensionUIEnableDisable(Owner, "Disable Device", 0);

                uiScreen = new CPLLCSDKExtensionUIScreen(Owner, Device, Settings, 10);

                uiPinCode = new CPLLCSDKExtensionUIPinCode(Owner, Device, Settings, 20);
                uiPrompts = new CPLLCSDKExtensionUIPrompts(Owner, Device, Settings, 30, false);

                uiList = new CPLLCSDKExtensionUIListRelays(Owner, Settings.coverType, 100, item, number);

                // Both arrays are sized from the list itself, so every later index check against
                // _relay.Length matches the list's rows.
                _relay = new SOLNOTEC.BaseClass.SOLNOTECRelayDevice[uiList.getCount()];
                _cycle = new SOLNOTEC.Support.SOLNOTECTimer[_relay.Length];

                // The standby toggle is always built, but it is only shown, given properties and
                // actions, and initialized when hasStandby is set.
                uiStandby = new CPLLCSDKExtensionUIToggleSwitch(Owner, "Standby Mode", 90, "Standby ON", "Off") { hasSequence = true, hasSave = false };

                if (_hvacSensor != null)
                {
                    // Copied so that the later filtering of the sensor's modes in hvacResetModes
                    // does not lose the original set.
                    _hvacModes = new Dictionary<string, string>(_hvacSensor.modes);

                    uiHVAC = new CPLLCSDKExtensionUIHVAC(Owner, _hvacSensor, Settings, 40, false);
                }

            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - setup error", e);
            }
        }

        // delegate

        public Action<string> onConsole
        {
            // The console handler is returned only while the owner reports testing, or when no
            // owner is set. Otherwise every onConsole?.Invoke in this class is skipped.
            get { return (Owner?.isTesting ?? true) ? _onConsole : null; }
            set { _onConsole = value; }
        }

        // interface

        #region Standard

        internal SOLNOTEC.BaseClass.SOLNOTECBaseDevice Device
        {
            get { return _device; }
            set { _device = value; }
        }

        internal ICPLLCOwner Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        internal CPLLCSDKDeviceSettings Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        // ui

        private CPLLCSDKExtensionUIScreen uiScreen
        {
            get { return _uiScreen; }
            set { _uiScreen = value; }
        }

        private CPLLCSDKExtensionUIEnableDisable uiEnableDisable
        {
            get { return _uiEnableDisable; }
            set { _uiEnableDisable = value; }
        }

        private CPLLCSDKExtensionUIPinCode uiPinCode
        {
            get { return _uiPinCode; }
            set { _uiPinCode = value; }
        }

        private CPLLCSDKExtensionUIPrompts uiPrompts
        {
            get { return _uiPrompts; }
            set { _uiPrompts = value; }
        }

        private CPLLCSDKExtensionUIListRelays uiList
        {
            get { return _uiList; }
            set { _uiList = value; }
        }

        private CPLLCSDKExtensionUIHVAC uiHVAC
        {
            get { return _uiHVAC; }
            set { _uiHVAC = value; }
        }

        private CPLLCSDKExtensionUIToggleSwitch uiStandby
        {
            get { return _uiStandby; }
            set { _uiStandby = value; }
        }

        private SOLNOTECChangeEvent uiEventStandby
        {
            get { return _uiEventStandby; }
            set { _uiEventStandby = value; }
        }

        /// <summary>
        /// LIST Extension
        /// </summary>
        public CPLLCSDKExtensionUIListRelays List
        {
            get { return uiList; }
        }
        public string IconNoneOn { get; set; } = null;
        private bool _hasStandby { get; set; } = false;
        /// <summary>
        /// Must be set before establishProperties, establishActions and updateUIInitialize run,
        /// since each of them checks it to decide whether the standby toggle is included.
        /// </summary>
        public bool hasStandby
        {
            get { return _hasStandby; }
            set { _hasStandby = value; }

        }
        public bool isStandby
        {
            // Reports standby only when the feature is enabled and the toggle is on. A null toggle
            // reads as not in standby.
            get { return hasStandby ? uiStandby?.Value == true : false; }
        }
        #endregion

        public void Dispose()
        {
            // Pending pulse and HVAC timers are disposed first, so none of them can fire into UI
            // components that are disposed just after.
            foreach (var t in _cycle)
                t?.Dispose();
            _hvacCycle?.Dispose();

            uiEnableDisable?.Dispose();
            uiScreen?.Dispose();

            uiPinCode?.Dispose();
            uiPrompts?.Dispose();
            uiList?.Dispose();
            uiHVAC?.Dispose();
            uiStandby?.Dispose();
        }

        #region IDevice

        public void Link()
        {
            try
            {

                // Sets each component's handlers before linking it, then initializes and refreshes
                // the UI. Without an enable/disable component, the device UI is enabled here at
                // once.
                onConsole?.Invoke(string.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").Link (testing {2})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, Settings.isTesting));

                if (uiEnableDisable != null)
                {
                    uiEnableDisable.onConsole = _onConsole;
                    uiEnableDisable.onException += onException;
                    uiEnableDisable.onValueChanged += enableDisableEvent;
                }
                else
                {
                    enableDisableUI(true);
                }

                uiScreen.onConsole = _onConsole;
                uiScreen.onException += onException;

                uiPinCode.onConsole = _onConsole;
                uiPinCode.onException += onException;
                uiPinCode.Link(Settings.isTesting);
                uiPinCode.onPinLocked += onPinLocked;
                uiPinCode.onPinUnLocked += onPinUnLocked;

                uiPrompts.onConsole = _onConsole;
                uiPrompts.onException += onException;

                uiList.onConsole = _onConsole;
                uiList.onException = onException;
                // List commands go to the two-argument commandSend and sub-item commands to
                // commandSubList; both first extend the PIN timer.
                uiList.onCommand = commandSend;
                uiList.onSubCommand = commandSubList;
                uiList.Link(Settings.isTesting);

                // standby ui
                
                uiStandby.onConsole = _onConsole;
                uiStandby.onException = onException;
                uiStandby.onValueChanged = commandStandby;
                uiStandby.Link(Settings.isTesting);

                if (uiHVAC != null)
                {
                    uiHVAC.onConsole = _onConsole;
                    uiHVAC.onException = onException;
                    uiHVAC.onButtonPressed = modeChanged;
                    uiHVAC.Link(Settings.isTesting);
                }
                // updateUIInitialize sets Owner.isInitialized, so the following updateUI skips its
                // own initialization and only refreshes PIN and HVAC state. It also returns early
                // while the owner has an error, is initializing or is unlicensed.
                updateUIInitialize();

                updateUI();

            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - linking error", e);
            }
        }

        public void licenseStateChanged(bool state)
        {
            // Mirrors the license state into the p_isExtension property created by
            // establishProperties, so this must run after that property exists.
            onConsole?.Invoke(string.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").licenseStateChanged({2})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, state));

            (Owner.Properties["p_isExtension"] as SOLNOTECProperty<bool>).Value = state;
        }

        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {

                onConsole?.Invoke(string.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").establishAttributes (testing {2}) (ui {3})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, Settings.isTesting, Settings.hasUi));

                // All configuration items must be added between beginExtension and
                // endExtension(func). endExtension receives the host's apply function.
                Owner.beginExtension(true, false);

                uiScreen.establishAttributes();

                uiPinCode.establishAttributes();
                uiPrompts.establishAttributes();

                // additional attributes
                addAttributes?.Invoke();

                // The cycle seconds item exists only for lists with the cycle command. It defaults
                // to 5 and is limited to 1..300, the same range RetrieveAttributes enforces.
                if (uiList.hasCycle)
                    Owner.Configuration.addNumber("cycleSeconds", "Cycle", "Minimum cycle off time (in seconds)", 5, 1, 300, false, false);

                uiList.establishAttributes();

                if (uiHVAC != null)
                {
                    Owner.Configuration.addBoolean("modeIsEnabled", "Mode Enabled", "Enables modes to be selectable on the UI", false, false, false);

                    // Both relay choices offer "None" followed by one label per row.
                    // modeRelayIndex later maps the saved label back to a 1-based relay number.
                    Owner.Configuration.addList("modeLowRelay", "Heat Relay", modeListRelays("modeHeat"), "None", listLabels(), false);
                    Owner.Configuration.addList("modeHighRelay", "Cool Relay", modeListRelays("modeCool"), "None", listLabels(), false);

                    // Each mode switch is added only when the sensor offered that mode at
                    // construction. The dual switch corresponds to the sensor's auto mode.
                    addModeProperty("modeHeatEnabled", "heat", "Modes/Shows the heat mode");
                    addModeProperty("modeCoolEnabled", "cool", "Modes/Shows the cool mode");
                    addModeProperty("modeDualEnabled", "auto", "Modes/Shows the auto mode");

                    uiHVAC.establishAttributes();
                }

                uiEnableDisable?.establishAttributes();

                Owner.endExtension(func);

            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - attributes error", e);
            }
        }

        public void RetrieveAttributes()
        {
            // Reads the saved configuration back into fields and components. The order matters:
            // setDeviceNames below uses the HVAC relay numbers, which are read first.
            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - retrieving attributes");

            uiPinCode?.retrieveAttributes();
            // Settings.hasPin feeds the header built by uiCreate, so it is refreshed right after
            // the PIN component reads its settings.
            Settings.hasPin = uiPinCode?.hasPinCode == true;

            uiScreen?.retrieveAttributes();

            uiPrompts?.retrieveAttributes();

            int cycle = uiList.hasCycle ? (int)Owner.Configuration.getLong("cycleSeconds") : 5;
            // Examples: 0 becomes 5, 45 stays 45 and 600 becomes 300. Lists without the cycle item
            // always use 5.
            CycleMinimum = cycle < 1 ? 5 : Math.Min(cycle, 300);

            if (uiHVAC != null)
            {
                _hvacEnabled = Owner.Configuration.getBool("modeIsEnabled");

                // With 8 rows, a saved label equal to the third row's label gives 3. A saved "3"
                // that matches no label also gives 3, while "None" or "12" gives 0.
                _hvacLowRelay = modeRelayIndex("modeLowRelay");
                _hvacHighRelay = modeRelayIndex("modeHighRelay");

                // Filters the sensor's modes before the HVAC component reads its attributes, so
                // the component sees only the modes left enabled.
                hvacResetModes();

                uiHVAC.retrieveAttributes();

                // A current mode that was just filtered out is replaced by the sensor's Off key in
                // its stored case, or by an empty string when no Off mode exists.
                if (!hvacValidMode(_hvacSensor.currentMode))
                    _hvacSensor.currentMode = modeValue("Off", null) ?? String.Empty;
            }

            // Names are applied and the list re-reads its attributes under the name lock, so a
            // concurrent refreshNames cannot interleave. Setting the dirty flag lets refreshNames
            // repeat this later.
            lock (_deviceNameLock)
            {
                setDeviceNames();

                uiList.retrieveAttributes();
                _deviceNamesDirty = true;
            }

            // Pushes state from linked relays into the list before the simulated rows below are
            // set.
            relaysInitialize();

            // require Relay link received, but allow all to turn off
            if (!Settings.isDevice)
                for (int i = 0; i < _relay.Length; i++)
                    if (_relay[i] == null && !uiList.isOn(i))
                        uiList.setState(i, false, true);

            // enable / disable ui
            uiEnableDisable?.retrieveAttributes();
            
            // enable / disable state
            if (uiEnableDisable != null)
                enableDisableUI(uiEnableDisable.State);
            else {
                enableDisableUI(true);
            }
        }

        // modes

        private string modeListRelays(string mode)
        {
            // Returns help text only; the mode argument is inserted as given and the list's item
            // word is lower-cased.
            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - mode list relays");

            return "Select the " + uiList.Item.ToLower() + " used for the " + mode + " mode, the selected " + uiList.Item.ToLower() + " is switched by the sensor";
        }

        private string[] listLabels()
        {
            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - list labels");

            // Position 0 is "None" and position n is the label of row n-1. With 3 rows this gives
            // None, label0, label1, label2.
            return Enumerable.Concat(new String[] { "None" }, Enumerable.Range(0, _relay.Length).Select(ioLabel)).ToArray();
        }

        private void addModeProperty(string name, string mode, string help)
        {
            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - adding mode property " + name + " label " + mode);

            // modeValue matches case-insensitively, so "heat" finds a sensor key such as "Heat".
            // Modes the sensor never had get no switch.
            if (modeValue(mode, _hvacModes) == null) return;

            Owner.Configuration.addBoolean(name, mode + " Enabled", "Enables the '" + mode + "' mode\nAs " + help + " relay", true, false, false);
        }

        private void hvacResetModes()
        {
            // remove disabled modes, this makes modes visible

            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - reset modes");

            // Modes whose switch is off are excluded by their lower-cased key. The sensor's
            // dictionary is then refilled from the saved copy, and updateModes lets the HVAC
            // component show the reduced set.
            List<String> exclude = new List<string>();

            if (!Owner.Configuration.getBool("modeHeatEnabled")) exclude.Add("heat");
            if (!Owner.Configuration.getBool("modeCoolEnabled")) exclude.Add("cool");
            if (!Owner.Configuration.getBool("modeDualEnabled")) exclude.Add("auto");

            _hvacSensor.modes.Clear();
            foreach (var m in _hvacModes)
            {
                if (!exclude.Contains(m.Key.ToLower()))
                    _hvacSensor.modes[m.Key] = m.Value;
            }

            uiHVAC.updateModes();
        }

        private bool hvacValidMode(String value)
        {
            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - valid mode " + value);

            // Checks against the sensor's current, already filtered mode set, not the full copy.
            return modeValue(value, null) != null;
        }

        private string modeValue(string mode, Dictionary<string, string> dict)
        {
            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - mode value " + mode);

            // Returns the stored key in its own casing, or null when it is absent. A null dict
            // means the sensor's current modes are searched.
            return (dict ?? _hvacSensor.modes).Keys.FirstOrDefault(k => String.Equals(k, mode, StringComparison.OrdinalIgnoreCase));
        }

        private int modeRelayIndex(string name)
        {
            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - mode relay index " + name);

            // Label matching comes first, so a row whose label is itself a number wins over the
            // numeric reading. For example, a label "2" on row 5 resolves to 6.
            string label = Owner.Configuration.getString(name).Trim();

            for (var i = 0; i < _relay.Length; i++)
                if (String.Equals(label, uiList.ioLabel(i), StringComparison.OrdinalIgnoreCase))
                    return i + 1;

            int value;

            // The numeric fallback accepts only 1..row count; anything else means no relay.
            return int.TryParse(label, out value) && value >= 1 && value <= _relay.Length ? value : 0;
        }

        // properties

        public void establishProperties()
        {
            try
            {
                onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - establishing properties");

                // The owner's base properties are created first. p_isExtension then starts true
                // and is later written by licenseStateChanged, and standby properties are only
                // created when hasStandby is already set.
                Owner.Base.establishPropertiesUI();
                Owner.Base.establishPropertiesMain();

                // extension

                Owner.Properties["p_isExtension"] = new SOLNOTECProperty<bool>(Owner, "p_isExtension", null, null, null, null, false, true, false, null, null) { Value = true };

                uiEnableDisable?.establishProperties();

                uiPinCode?.establishProperties();

                uiList?.establishProperties();

                uiHVAC?.establishProperties();

                if (hasStandby) uiStandby.establishProperties();

            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - establishing properties", e);
            }
        }

        // action

        public void establishActions()
        {
            // _hvacEnabled is set by RetrieveAttributes, so HVAC actions are only added when
            // attributes with modes enabled were retrieved before this call.
            onConsole?.Invoke(string.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").establishActions (hvac {2})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, _hvacEnabled));

            uiEnableDisable?.establishActions();

            uiPinCode?.establishActions();

            uiList?.establishActions();
            if (_hvacEnabled) uiHVAC?.establishActions();

            if(hasStandby) uiStandby?.establishActions();
        }

        public void setRelay(int index, SOLNOTEC.BaseClass.SOLNOTECRelayDevice relay)
        {
            onConsole?.Invoke(string.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").setRelay (index {2}) (relay {3})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, index, relay?.Name));

            // Out-of-range indexes are ignored. A valid call stores the relay, copies its on and
            // available state to the row and its sub-items, and refreshes the tile.
            if (index < 0 || index >= _relay.Length)
                return;

            _relay[index] = relay;

            relayInitialize(index);
            relaysStatusProcess();
        }

        public bool setSubRelays(int index, IList<SOLNOTEC.BaseClass.SOLNOTECRelayDevice> relays)
        {
            onConsole?.Invoke(string.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").setSubRelays (index {2}) (relays {3})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, index, relays?.Count));

            if (!uiList.hasSubItems || index < 0 || index >= _relay.Length)
                return false;

            // A null list clears the row's sub-relays, and null entries are dropped so the indexes
            // match the names sent to the list.
            var target = (relays ?? new List<SOLNOTEC.BaseClass.SOLNOTECRelayDevice>()).Where(r => r != null).ToList();

            lock (_relayLock)
            {
                _relaySub[index] = target;
            }

            // setSubItems reports whether the names differ from what the list already held. That
            // result is also returned to the caller.
            bool changes = uiList.setSubItems(index, target.Select(r => r.Name).ToList());

            relaySubInitialize(index);

            // rebuild the UI only when sub items changed and the device is initialized

            if (changes && Owner.isInitialized)
                enableDisableUI(uiEnableDisable?.State ?? true);

            return changes;
        }

        #endregion

        #region Command

        private void commandSubList(int index, int selected, string command)
        {
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").commandSubList (index {2}) (selected {3}) (command {4}) (device {5})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, index, selected, command, Settings.isDevice));

            // Sub-relay commands only act in device mode, but the PIN timer is extended first in
            // either mode.
            uiPinCode?.timerExtend();

            if (!Settings.isDevice)
                return;

            SOLNOTEC.BaseClass.SOLNOTECRelayDevice relay = null;

            lock (_relayLock)
            {
                List<SOLNOTEC.BaseClass.SOLNOTECRelayDevice> subs;
                // A missing row entry, or a selected index outside the stored list, yields no
                // relay, and the command is dropped.
                relay = _relaySub.TryGetValue(index, out subs) && selected >= 0 && selected < subs.Count ? subs[selected] : null;
            }

            if (relay == null)
                return;

            // The parent row's index is passed on, so a pulse on a sub-relay uses, and cancels,
            // that row's cycle timer slot.
            ThreadPool.QueueUserWorkItem(o => commandSend(index, relay, command));
        }

        private void relaySubInitialize(int index)
        {
            // Only the lookup is locked. The states are then copied one by one into the list's
            // sub-items, and nothing happens when the row has no sub-relays.
            List<SOLNOTEC.BaseClass.SOLNOTECRelayDevice> subs;
            lock (_relayLock)
            {
                if (!_relaySub.TryGetValue(index, out subs))
                    return;
            }

            for (var i = 0; i < subs.Count; i++)
                uiList.setSubState(index, i, subs[i].isOn, subs[i].isAvailable);
        }

        public bool setDeviceName(int index, string name)
        {
            // Returns true only when the stored name changed. It does not touch the UI;
            // refreshNames applies the stored names.
            onConsole?.Invoke(string.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").setDeviceName (index {2}) (name {3})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, index, name));

            if (index < 0 || index >= _relay.Length)
                return false;

            string trimmed = name?.Trim() ?? string.Empty;
            lock (_deviceNameLock)
            {
                string current;
                if (!_deviceNames.TryGetValue(index, out current))
                    current = string.Empty;

                // Example: with "Pump" stored, " Pump " returns false, and "" removes the entry
                // and returns true. A second "" returns false, since a missing entry counts as
                // empty.
                if (string.Equals(current, trimmed, StringComparison.Ordinal))
                    return false;

                if (trimmed == string.Empty)
                    _deviceNames.Remove(index);
                else
                    _deviceNames[index] = trimmed;

                return true;
            }
        }

        public void refreshNames()
        {
            // Re-applies stored names, then re-establishes the list's actions and events,
            // reinitializes the rows and rebuilds the UI with the current enable state.
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").refreshNames (hasAttributes {2})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, _deviceNamesDirty));

            try
            {
                lock (_deviceNameLock)
                {
                    if (!_deviceNamesDirty)
                        return;

                    setDeviceNames();
                    uiList.retrieveAttributes();
                }

                // These run outside the name lock; only the name transfer and the attribute read
                // are held under it.
                uiList.establishActions();
                uiList.establishEvents();

                relaysInitialize();

                enableDisableUI(uiEnableDisable?.State ?? true);
            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - refresh name error", e);
            }
        }

        private void setDeviceNames()
        {
            // Called only with _deviceNameLock held. Defaults are cleared first so removed names
            // disappear, and the heat and cool labels are applied last, overriding any stored name
            // on those rows.
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").setDeviceNames (count {2})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, _deviceNames.Count));

            uiList.clearDefaultNames();

            foreach (var kvp in _deviceNames)
                uiList.setDefaultName(kvp.Key, kvp.Value);

            if (_hvacEnabled)
            {
                // Relay numbers are 1-based, so relay 3 labels row 2.
                if (_hvacLowRelay > 0)
                    uiList.setDefaultName(_hvacLowRelay - 1, "Heat Relay");

                if (_hvacHighRelay > 0)
                    uiList.setDefaultName(_hvacHighRelay - 1, "Cool Relay");
            }
        }

        private void commandSend(int index, string command)
        {
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").commandSend (index {2}) (command {3}) (device {4})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, index, command, Settings.isDevice));

            uiPinCode?.timerExtend();

            // Trace: without a linked relay outside device mode, the local simulation runs.
            // Without a relay in device mode, or with a linked relay outside device mode, the
            // command is dropped. Only a linked relay in device mode is switched.
            SOLNOTEC.BaseClass.SOLNOTECRelayDevice relay = index >= 0 && index < _relay.Length ? _relay[index] : null;

            if (relay == null && !Settings.isDevice)
            {
                commandSendLocal(index, command);

                return;
            }

            if (relay == null || !Settings.isDevice)
                return;

            // Queued on the thread pool so the UI callback returns before the relay is switched
            // and update runs.
            ThreadPool.QueueUserWorkItem(o => commandSend(index, relay, command));
        }

        /// <summary>
        /// Sends a command to the Relay device.
        /// Called by command action method(s)
        /// </summary>
        private void commandSend(int index, SOLNOTEC.BaseClass.SOLNOTECRelayDevice relay, string command)
        {
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").commandSend (index {2}) (command {3})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, index, command));

            try
            {
                // The cycle command maps to PULSE, and other commands are compared upper-cased. An
                // unrecognized command switches nothing but still runs update and raises
                // onCommand.
                switch(command == CPLLCSDKExtensionUIListRelays.cmdCycle ? "PULSE" : command.ToUpperInvariant())
                {
                    // ON, OFF and TOGGLE each cancel a pending pulse first, so its timer cannot
                    // switch the relay back on afterwards.
                    case "ON":
                        commandCycleStop(index);
                        commandOn(index, relay);
                        break;
                    case "OFF":
                        commandCycleStop(index);
                        relay.setOff();
                        break;
                    case "TOGGLE":
                        commandCycleStop(index);
                        if (relay.isOn) relay.setOff();
                        else commandOn(index, relay);
                        break;
                    case "PULSE":
                        commandPulse(index, relay);
                        break;
                }

                // update refreshes the thermostat, rows and tile after the switch, before
                // listeners are told through onCommand.
                update();

                onCommand?.Invoke(index, command);

            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - send relay command error", e);
            }
        }

        private void commandOn(int index, SOLNOTEC.BaseClass.SOLNOTECRelayDevice relay)
        {
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").commandOn (relay {2})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, index));

            // Run minutes are reported before setOn, so the handler is invoked ahead of the relay
            // turning on.
            if(uiList.hasTimer)
                onRunTime?.Invoke(index, uiList.getRunMinutes(index));

            relay.setOn();
        }

        private void commandSendLocal(int index, string command)
        {
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").commandSend (index {2}) (command {3})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, index, command));

            try
            {
                // Simulated switching: the new state is computed from the list's current state and
                // written back with the row marked available, and no relay is involved.
                if (index < 0 || index >= _relay.Length)
                    return;

                var state = uiList.isOn(index);

                switch (command == CPLLCSDKExtensionUIListRelays.cmdCycle ? "PULSE" : command.ToUpperInvariant())
                {
                    case "ON":
                        commandCycleStop(index);
                        state = true;
                        break;
                    case "OFF":
                        commandCycleStop(index);
                        state = false;
                        break;
                    case "TOGGLE":
                        commandCycleStop(index);
                        state = !state;
                        break;
                    case "PULSE":
                        // PULSE shows the row off now and schedules a timer that shows it on again
                        // after CycleMinimum. The timer stays in _cycle until the next command on
                        // the row disposes it.
                        commandCycleStop(index);
                        state = false;

                        lock (_relayLock)
                        {
                            _cycle[index] = new SOLNOTEC.Support.SOLNOTECTimer(() =>
                            {
                                uiList.setState(index, true, true);
                                relaysStatusProcess();
                            }, CycleMinimum, false, false);
                        }

                        break;

                }

                uiList.setState(index, state, true);
                relaysStatusProcess();

                onCommand?.Invoke(index, command);
            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - send relay command error", e);
            }
        }

        private void commandPulse(int index, SOLNOTEC.BaseClass.SOLNOTECRelayDevice relay)
        {
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").commandPulse (relay {2}) (interval {3})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, index, CycleMinimum));

            // A pulse is a forced off time: the relay goes off now, and commandCycleStart switches
            // it on after CycleMinimum, matching the minimum cycle off time setting.
            commandCycleStop(index);
            relay.setOff();

            lock (_relayLock)
            {
                _cycle[index] = new SOLNOTEC.Support.SOLNOTECTimer(() => commandCycleStart(index, relay), CycleMinimum, false, false);
            }
        }

        /// <summary>
        /// Starts the cycle pulse action, turning the relay on and setting the cycle event
        /// </summary>
        private void commandCycleStart(int index, SOLNOTEC.BaseClass.SOLNOTECRelayDevice relay)
        {
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").commandCycleStart (relay {2})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, index));

            try
            {

                // Clears this row's timer slot, normally disposing the timer that invoked this
                // method, before switching the relay on.
                commandCycleStop(index);

                relay.setOn();

                update();
            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - start pulse command error", e);
            }
        }

        /// <summary>
        /// Performs and clears the cycle pulse action
        /// </summary>
        private void commandCycleStop(int index)
        {
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").commandCycleStop (relay {2})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, index));

            // The index is not range-checked here; every caller passes a row already checked
            // against _relay.Length or the stored sub-relay rows.
            lock (_relayLock)
            {
                _cycle[index]?.Dispose();
                _cycle[index] = null;
            }
        }

        private void commandStandby(bool on)
        {

            // The tile is refreshed first and shows "Standby" while no row is on. Outside device
            // mode the change event then fires. In device mode onStandby is raised on the thread
            // pool instead, and the event is fired by setStandby.
            onConsole?.Invoke(string.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").commandStandby (on {2}) (device {3})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, on, Settings.isDevice));

            uiPinCode?.timerExtend();

            relaysStatusProcess();

            if (!Settings.isDevice)
                uiEventStandby?.Update(on);
            else {
                ThreadPool.QueueUserWorkItem(o => onStandby?.Invoke(on));
            }

        }

        public void setStandby(bool on)
        {

            onConsole?.Invoke(string.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").setStandby (on {2})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, on));

            // Ignored unless standby is enabled. Otherwise it sets the toggle, fires the change
            // event when events were set up, and refreshes the tile.
            if (!hasStandby)
                 return;

            uiStandby.setValue(on);

            uiEventStandby?.Update(on);

            relaysStatusProcess();
        }

        public void establishEvents()
        {
            try
            {
                onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - establishing events");

                // Enable/disable and PIN events are set up in all cases; list, standby and HVAC
                // events only when Settings.hasEvents is set.
                uiEnableDisable?.establishEvents();

                uiPinCode?.establishEvents();

                if (!Settings.hasEvents)
                    return;

                uiList?.establishEvents();

                if(hasStandby)
                {
                    // The first call creates the standby change event with its labels; later calls
                    // re-establish the existing one.
                    if (uiEventStandby == null)
                    {
                        uiEventStandby = new SOLNOTECChangeEvent(Owner, "Standby On", "Standby Changed", "Standby Off", "Fires when the device standby changes");
                        uiEventStandby.onConsole = _onConsole;
                        uiEventStandby.onException = onException;
                    }
                    else {
                        uiEventStandby.establishEvents();
                    }
                }

                if(_hvacEnabled) uiHVAC?.establishEvents();
            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - establishing events", e);
            }
        }
        #endregion

        #region HVAC

        private void hvacProcessSetup()
        {

            // Each mode change disposes the pending timer and starts a new one, so only the timer
            // from the latest change remains. Its handler runs update, and with it hvacProcess.
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").hvacProcessSetup (enabled {2})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, _hvacEnabled));

            if (!_hvacEnabled)
                return;

            lock (_relayLock)
            {
                _hvacCycle?.Dispose();
                _hvacCycle = new SOLNOTEC.Support.SOLNOTECTimer(hvacCycleElapsed, 1, false, false);
            }
        }

        private void hvacProcess()
        {

            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").hvacProcess (enabled {2}) (device {3})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, _hvacEnabled, Settings.isDevice));

            try
            {
                // The thermostat only switches linked relays, so it does nothing outside device
                // mode, without a sensor, or with modes disabled.
                if (!_hvacEnabled || _hvacSensor == null || !Settings.isDevice)
                    return;

                lock (_hvacLock)
                {
                    string mode = (_hvacSensor.currentMode ?? String.Empty).ToLower();

                    // Heat is active in heat and auto modes, and cool in cool and auto modes. In
                    // auto, both compare against the single auto setpoint.
                    bool isAuto = mode == "auto";
                    bool isLowMode = (mode == "heat" || mode == "auto") | isAuto;
                    bool isHighMode = (mode == "cool" || mode == "auto") | isAuto;

                    double temp = _hvacSensor.currentTemp;
                    double tempLow = isAuto ? _hvacSensor.auto.value : _hvacSensor.heat.value;
                    double tempHigh = isAuto ? _hvacSensor.auto.value : _hvacSensor.cool.value;

                    onConsole?.Invoke(string.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").hvacProcess (mode '{2}') (temp {3}) (lowRelay {4}) (lowTemr {5}) (highRelay {6}) (highTemp {7}) (available {8})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, mode, temp, _hvacLowRelay, tempLow, _hvacHighRelay, tempHigh, _hvacSensor.isAvailable));

                    // An unavailable sensor leaves the relays and the previous-mode flags
                    // untouched until a later pass.
                    if (!_hvacSensor.isAvailable)
                        return;

                    // Heat turns on below its setpoint and off above it, and cool does the
                    // reverse; at exactly the setpoint neither relay changes. Example in heat mode
                    // with setpoint 21: a reading of 19.5 turns heat on, 21 leaves it as is, and
                    // 22 turns it off.
                    hvacProcessRelay(_hvacLowRelay, isLowMode, _hvacLowState, (temp < tempLow), (temp > tempLow));
                    hvacProcessRelay(_hvacHighRelay, isHighMode, _hvacHighState, (temp > tempHigh), (temp < tempHigh));

                    // Stored for the next pass, so a relay is switched off once when its mode ends
                    // and is then left alone.
                    _hvacLowState = isLowMode;
                    _hvacHighState = isHighMode;
                }

            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - hvac process error", e);
            }
        }

        private void hvacProcessRelay(int index, bool isMode, bool wasMode, bool isOn, bool isOff)
        {
            onConsole?.Invoke(string.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").hvacProcessRelay (index {2}) (isMode {3}) (wasMode {4}) (isOn {5}) (isOff {6})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, index, isMode, wasMode, isOn, isOff));

            // index is the 1-based relay number, and 0 means no relay is configured.
            if (index < 1)
                return;

            SOLNOTEC.BaseClass.SOLNOTECRelayDevice relay = _relay[index - 1];

            if (relay == null)
                return;

            // In the mode, the relay is set on or off by the temperature flags and left unchanged
            // at the setpoint. Just out of the mode, it is set off; otherwise nothing happens.
            // Example: going from heat to off gives isMode false and wasMode true, so heat goes
            // off, and the next pass does nothing.
            bool? state = null;
            if (isMode)
            {
                if (isOn) state = true;
                else if (isOff) state = false;
            }
            else if (wasMode)
            {
                state = false;
            }

            // Switching is skipped when the relay already has the wanted state, so repeated passes
            // do not resend commands.
            if (!state.HasValue || relay.isOn == state.Value)
                return;

            onConsole?.Invoke(string.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").hvacProcessRelay (index {2}) (stateNew {3})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, index, state.Value));

            // A pending pulse on the row is cancelled so it cannot reverse the thermostat's
            // choice.
            commandCycleStop(index - 1);

            if (state.Value)
            {
                relay.setOn();
            }
            else
            {
                relay.setOff();
            }
        }
        #endregion

        #region Processes

        public void handleInitialization()
        {
            try
            {
                // Refreshes sensor values when HVAC is enabled, then copies relay states into the
                // list and updates the tile.
                onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - handling initialization");

                if (_hvacEnabled) uiHVAC?.updateDeviceValues();

                relaysInitialize();
                relaysStatusProcess();

            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - handling initialization", e);
            }
        }

        /// <summary>
        /// Updates every relay based on its state and availability.
        /// </summary>
        private void relaysInitialize()
        {
            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - relays initialization");

            for (var i = 0; i < _relay.Length; i++)
                relayInitialize(i);
        }

        /// <summary>
        /// Updates a specified relay based on its state and availability.
        /// Either a relay isn't set to a index, or the index is out of range, nothing will happen
        /// </summary>
        /// <param name="index"></param>
        private void relayInitialize(int index)
        {
            // Rows without a linked relay keep whatever state the list holds, which is where the
            // simulated commands store their state.
            var relay = _relay[index];

            if (relay != null)
                uiList?.setState(index, relay.isOn, relay.isAvailable);

            if (uiList != null && uiList.hasSubItems)
                relaySubInitialize(index);
        }

        private void relaysStatusProcess()
        {
            // Example: with 3 of 8 rows on, the label is "3 / 8 " followed by the list's TileOn
            // text. An empty or missing list gives an empty label.
            int c = uiList?.countOn() ?? 0;
            string statusTile = uiList == null || uiList.Count == 0 ? String.Empty : string.Format("{0} / {1} {2}", c, uiList.Count, uiList.TileOn);

 

            // IconNoneOn is used only while no row is on and the icon is set; otherwise the
            // settings' close icon is used.
            string statusIcon = (c == 0 && !string.IsNullOrEmpty(IconNoneOn)) ? IconNoneOn : Settings.iconClose;

            // Standby replaces the count label only when no row is on.
            if(c == 0 && isStandby)
              statusTile = "Standby";
            
            // With HVAC enabled, the HVAC component's label and icon replace both values, standby
            // included.
            if (_hvacEnabled && uiHVAC != null)
            {
                statusTile = uiHVAC.getLabel();
                statusIcon = uiHVAC.getIcon();
            }

            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - tile icon " + statusIcon + " label " + statusTile);

            // All four status properties are written in one batched update.
            using (Owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                (Owner.Properties["p_statusIcon"] as SOLNOTECProperty<string>).Value = statusIcon;
                (Owner.Properties["p_statusOutput"] as SOLNOTECProperty<string>).Value = statusTile;
                (Owner.Properties["p_statusMedium"] as SOLNOTECProperty<string>).Value = statusTile;
                (Owner.Properties["p_statusAlarm"] as SOLNOTECProperty<string>).Value = Settings.uiTitle;
            }
        }

        #endregion

        #region User Interface

        /// <summary>
        /// Updates the UI to show enabled or disabled
        /// </summary>
        public void enableDisableUI(bool state)
        {
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").enableDisableUI (state {2})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, state));

            // When disabled, the UI is an empty page, the trouble icon is set and the tile reads
            // "Disabled". When enabled, these are cleared and relaysStatusProcess then writes the
            // real tile label.
            string ui = state ? uiCreate() : uiCreateOff();
            string offIcon = state ? String.Empty : "offIcon";
            string offTile = state ? String.Empty : "Disabled";

            using (Owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                (Owner.Properties["p_statusUI"] as SOLNOTECProperty<string>).Value = ui;
                (Owner.Properties["p_statusTrouble"] as SOLNOTECProperty<string>).Value = offIcon;
                (Owner.Properties["p_statusOutput"] as SOLNOTECProperty<string>).Value = offTile;
                (Owner.Properties["p_statusMedium"] as SOLNOTECProperty<string>).Value = offTile;
            }

            if (state)
                relaysStatusProcess();
        }

        /// <summary>
        /// Creates the custom UI for when the extension is enabled
        /// </summary>
        private string uiCreate()
        {
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\" ).uiCreate (home {2}) (hasRoom {3}) (click {4}) (tileOnly {5}) (pin {6})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, Settings.hasHome, Settings.hasRoom, Settings.hasClick, Settings.hasTileOnly, Settings.hasPin));

            // The concatenation order is the on-screen order, and a null component adds nothing
            // because concatenating a null string yields empty text. Standby and HVAC sections
            // appear only when enabled, and the list pages and alerts follow the main page.
            return CPLLCSDKUIX.uiHeader(Settings.hasHome, Settings.hasRoom, Settings.hasClick, Settings.hasTileOnly, Settings.hasPin)
                 + CPLLCSDKUIX.uiPageBegin("12", true)
                 + uiPinCode?.createUI(15)
                 + (hasStandby ? uiStandby?.createUI(12) : string.Empty)
                 + (_hvacEnabled ? uiHVAC?.createUI(12, false) : string.Empty)
                 + uiList?.createUI(12)
                 + (_hvacEnabled ? uiHVAC?.createSyncUI(12) : string.Empty)
                 + CPLLCSDKUIX.uiPageEnd()
                 + uiList?.createPages()
                 + CPLLCSDKUIX.uiFooter(uiList?.createAlerts(6) ?? string.Empty);
        }

        /// <summary>
        /// Creates the custom UI for when the extension is disabled
        /// </summary>
        private string uiCreateOff()
        {
            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - uiCreateOff");

            // Header without the click, tile-only or PIN options, followed by an empty page.
            return CPLLCSDKUIX.uiHeader(Settings.hasHome, Settings.hasRoom)
                 + CPLLCSDKUIX.uiPageBegin("12", true)
                 + CPLLCSDKUIX.uiPageEnd()
                 + CPLLCSDKUIX.uiFooter(String.Empty);

        }

        /// <summary>
        /// Updates all UI elements
        /// </summary>
        public void update()
        {
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").update (hvac {2})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, _hvacEnabled));

            // The thermostat pass runs first with fresh sensor values, so the row refresh and tile
            // that follow read the relays after it.
            if (_hvacEnabled && uiHVAC != null)
            {
                uiHVAC.updateDeviceValues();
                hvacProcess();
            }

            relaysInitialize();
            updateUI();
            relaysStatusProcess();
        }

        /// <summary>
        /// Initializes all UI elements
        /// </summary>
        public void updateUIInitialize()
        {
            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - updating UI Initialize " + Settings.uiTitle);

            // Component initialization is batched so the owner's properties change together.
            using (Owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                (Owner.Properties["p_statusAlarm"] as SOLNOTECProperty<string>).Value = Settings.uiTitle;

                uiEnableDisable?.initializeUI();

                uiPinCode?.initializeUI();

                uiList?.initializeUI();

                if(hasStandby)
                    uiStandby?.initializeUI("Standby");
                if (_hvacEnabled) uiHVAC?.initializeUI();
            }

            relaysInitialize();
            relaysStatusProcess();

            // Setting this lets updateUI skip re-initialization and lets setSubRelays rebuild the
            // UI when sub-items change.
            Owner.isInitialized = true;
        }

        /// <summary>
        /// Updates all UI elements
        /// </summary>
        public void updateUI()
        {
            try
            {
                onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").updateUI (error {2}) (initializing {3}) (licensed {4}) (enabled {5})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, Owner.Base._hasError, Owner.initializing, Owner.isLicensed, Owner.isEnabled));

                // Nothing is refreshed while the owner has an error, is still initializing or is
                // unlicensed.
                if (Owner.Base._hasError || Owner.initializing || !Owner.isLicensed)
                    return;

                if (!Owner.isInitialized)
                    updateUIInitialize();

                using (Owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
                {
                    uiPinCode?.updateUI(true, true);

                    if (_hvacEnabled)
                        uiHVAC?.updateUI(true, true);
                }

                // The tile is recomputed only for HVAC, because its label comes from the HVAC
                // component and may change with the values just updated.
                if (_hvacEnabled)
                    relaysStatusProcess();
            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - update UI error", e);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Received from extension UI - changes UI based on enabled or disabled
        /// </summary>
        private void enableDisableEvent(bool value)
        {
            onConsole?.Invoke(String.Format("{0} SOLNOTEC.SDK.Device.CPLLCSDKListRelays(\"{1}\").enableDisableEvent (value {2})", SOLNOTEC.BaseClass.SOLNOTECLibraryInfo.Id, Device.Name, value));

            enableDisableUI(value);
        }

        /// <summary>
        /// Received from Extension PIN component - triggers when the device is locked for PIN
        /// </summary>
        private void onPinLocked()
        {
            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - on PIN locked");

            // Locking and unlocking both just resync Settings.hasPin, which uiCreate passes to the
            // header the next time the UI is built.
            Settings.hasPin = uiPinCode.hasPinCode;
        }

        /// <summary>
        /// Received from Extension PIN component - triggers when the device is unlocked for PIN
        /// </summary>
        private void onPinUnLocked()
        {
            onConsole?.Invoke("SOLNOTEC.SDK.Device.CPLLCSDKListRelays " + Device.Name + " - on PIN unlocked");

            Settings.hasPin = uiPinCode.hasPinCode;
        }

        /// <summary>
        /// Received from Extension HVAC component - triggers when a value is commanded that changes a mode
        /// </summary>
        private void modeChanged()
        {
            // Mode presses extend the PIN timer and restart the HVAC delay rather than switching
            // relays at once.
            uiPinCode?.timerExtend();

            hvacProcessSetup();
        }

        /// <summary>
        /// Elapsed event of the HVAC process timer
        /// </summary>
        private void hvacCycleElapsed()
        {
            // Runs a full update, which includes the thermostat pass.
            update();
        }
        #endregion

        #region Helper

        /// <summary>
        /// Gets the IO label used in LIST control for specific items = value corresponds to FB index
        /// </summary>
        private string ioLabel(int value)
        {
            // The same labels fill the heat and cool relay lists and are matched by
            // modeRelayIndex, so changing them changes which saved choices resolve.
            return uiList.ioLabel(value);
        }

        #endregion

        #region Test

        /// <summary>
        /// ioCycle equals the configuration key registered for the cycle time in
        /// establishAttributes.
        /// </summary>
        public const string ioCycle = "cycleSeconds";

        public const string ioSensor = "sensorOn";

        public const string ioLow = "lowRelay";
        public const string ioHigh = "highRelay";

        public const string ioModeHeat = "modeHeat";
        public const string ioModeCool = "modeCool";
        public const string ioModeDual = "modeDual";

        public const string ceStandbyOn = "standbyOn";
        public const string ceStandbyOff = "standbyOff";

        #endregion
    }
}
