/*
 * Holds the state and capabilities of a climate device as plain properties, and exposes empty
 * virtual command methods that a subclass overrides to talk to the hardware. A driver fills the
 * has* flags, the four SOLNOTECRange set-point ranges and the four string dictionaries. hasModes,
 * hasFan, hasSwing and hasSmart are not stored; each is derived from whether its dictionary has
 * any entries. Calling a send* or set* method on this class does nothing and leaves the stored
 * state unchanged, so a subclass must both send the command and write back the new value if the
 * properties are to follow.
 */
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.Extensions;
using Crestron.DeviceDrivers.SDK.Extensions.Network.WebSocket.Client;
using Crestron.DeviceDrivers.SDK.UI;
using Crestron.DeviceDrivers.SDK.UI.Base;
using Crestron.DeviceDrivers.SDK.UI.Metadata;
using Crestron.DeviceDrivers.SDK.Reflection;
using Crestron.SimplSharp;

namespace SOLNOTEC.BaseClass {
    public class CPLLCHVACDevice : SOLNOTECBaseDevice {
        /// <summary>
        /// Unit flag only: nothing in this class converts currentTemp or the ranges when it
        /// changes, so values stay in whatever unit the driver writes.
        /// </summary>
        private bool _isCentigrade;
        private double _currentTemp;
        private string _currentMode = string.Empty;
        private string _currentFanMode = string.Empty;
        private string _currentSwing = string.Empty;
        private string _currentSmart = string.Empty;
        private int _fanSpeed;
        /// <summary>
        /// This capability flag starts true, while the other has* fields start false, so a driver
        /// for a device with no temperature reading must clear it explicitly.
        /// </summary>
        private bool _hasCurrentTemp = true;
        private bool _hasHumidity;
        private double _humidity;
        private bool _hasSlab;
        private bool _hasSlabSwitch;
        private bool _slabOn;
        private bool _hasFloorTemp;
        private double _floorTemp;
        private bool _useSingleSetPoint;
        private bool _hasThermostat;
        private bool _hasSync;

        /// <summary>
        /// Each range starts at the SOLNOTECRange defaults of 0 to 100, step 1, value 0 until a
        /// driver sets it. The getters hand out this instance itself, so a caller that edits min or
        /// max changes this device's range directly.
        /// </summary>
        private SOLNOTECRange _heat = new SOLNOTECRange();
        private SOLNOTECRange _cool = new SOLNOTECRange();
        private SOLNOTECRange _auto = new SOLNOTECRange();
        private SOLNOTECRange _slab = new SOLNOTECRange();

        /// <summary>
        /// The shown code only ever counts these entries, so what the keys and values hold is up to
        /// the driver. None of them may be set to null, because the derived has* properties read
        /// Count.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> _modes = new System.Collections.Generic.Dictionary<string, string>();
        private System.Collections.Generic.Dictionary<string, string> _fanModes =
            new System.Collections.Generic.Dictionary<string, string>();
        private System.Collections.Generic.Dictionary<string, string> _swingModes =
            new System.Collections.Generic.Dictionary<string, string>();
        private System.Collections.Generic.Dictionary<string, string> _smartModes =
            new System.Collections.Generic.Dictionary<string, string>();

        public CPLLCHVACDevice() { }

        public bool isCentigrade {
            get { return _isCentigrade; }
            set { _isCentigrade = value; }
        }

        public double currentTemp {
            get { return _currentTemp; }
            set { _currentTemp = value; }
        }

        public string currentMode {
            get { return _currentMode; }
            set { _currentMode = value; }
        }

        public string currentFanMode {
            get { return _currentFanMode; }
            set { _currentFanMode = value; }
        }

        public string currentSwing {
            get { return _currentSwing; }
            set { _currentSwing = value; }
        }

        public string currentSmart {
            get { return _currentSmart; }
            set { _currentSmart = value; }
        }

        public int fanSpeed {
            get { return _fanSpeed; }
            set { _fanSpeed = value; }
        }

        public bool hasCurrentTemp {
            get { return _hasCurrentTemp; }
            set { _hasCurrentTemp = value; }
        }

        public bool hasHumidity {
            get { return _hasHumidity; }
            set { _hasHumidity = value; }
        }

        public double humidity {
            get { return _humidity; }
            set { _humidity = value; }
        }

        public bool hasSlab {
            get { return _hasSlab; }
            set { _hasSlab = value; }
        }

        public bool hasSlabSwitch {
            get { return _hasSlabSwitch; }
            set { _hasSlabSwitch = value; }
        }

        public bool slabOn {
            get { return _slabOn; }
            set { _slabOn = value; }
        }

        public bool hasFloorTemp {
            get { return _hasFloorTemp; }
            set { _hasFloorTemp = value; }
        }

        public double floorTemp {
            get { return _floorTemp; }
            set { _floorTemp = value; }
        }

        public bool useSingleSetPoint {
            get { return _useSingleSetPoint; }
            set { _useSingleSetPoint = value; }
        }

        public bool hasThermostat {
            get { return _hasThermostat; }
            set { _hasThermostat = value; }
        }

        public bool hasSync {
            get { return _hasSync; }
            set { _hasSync = value; }
        }

        public SOLNOTECRange heat {
            get { return _heat; }
            set { _heat = value; }
        }

        public SOLNOTECRange cool {
            get { return _cool; }
            set { _cool = value; }
        }

        public SOLNOTECRange auto {
            get { return _auto; }
            set { _auto = value; }
        }

        public SOLNOTECRange slab {
            get { return _slab; }
            set { _slab = value; }
        }

        public System.Collections.Generic.Dictionary<string, string> modes {
            get { return _modes; }
            set { _modes = value; }
        }

        public System.Collections.Generic.Dictionary<string, string> fanModes {
            get { return _fanModes; }
            set { _fanModes = value; }
        }

        public System.Collections.Generic.Dictionary<string, string> swingModes {
            get { return _swingModes; }
            set { _swingModes = value; }
        }

        public System.Collections.Generic.Dictionary<string, string> smartModes {
            get { return _smartModes; }
            set { _smartModes = value; }
        }

        /// <summary>
        /// Each of these turns true as soon as its dictionary gains one entry, for example modes
        /// with a single key gives hasModes true. There is no setter to force the value.
        /// </summary>
        public bool hasModes { get { return modes.Count > 0; } }
        public bool hasFan { get { return fanModes.Count > 0; } }
        public bool hasSwing { get { return swingModes.Count > 0; } }
        public bool hasSmart { get { return smartModes.Count > 0; } }

        /// <summary>
        /// The doubled braces emit literal { and }, and each range prints through
        /// SOLNOTECRange.ToString. The output therefore looks like { ID: '…', Name: '…', HeatRange
        /// { min: 0, max: 100, step: 1, value: 0 }, … }. Humidity, slab, floor and fan-speed values
        /// are left out.
        /// </summary>
        public override string ToString() {
            return string.Format("{{ ID: '{0}', Name: '{1}', HeatRange {2}, CoolRange {3}, AutoRange {4}, currentTemp: {5}, currentMode: '{6}', currentFanMode: '{7}', currentSwing: '{8}', currentSmart: '{9}' }}",
                ID,
                Name,
                heat,
                cool,
                auto,
                currentTemp,
                currentMode,
                currentFanMode,
                currentSwing,
                currentSmart);
        }

        /// <summary>
        /// These are command hooks for the subclass. The base does not check mode against modes or
        /// clamp temperatures to the heat, cool, auto or slab ranges, so any validation belongs in
        /// the override.
        /// </summary>
        public virtual void sendModeCommand(string mode) { }

        public virtual void sendFanCommand(string command) { }

        public virtual void sendSwingCommand(string command) { }
        
        public virtual void sendSmartCommand(string command) { }

        public virtual void setHeatTemp(double temp) { }

        public virtual void setCoolTemp(double temp) { }

        public virtual void setAutoTemp(double temp) { }

        public virtual void setSlabTemp(double temp) { }

        public virtual void setSlabOn(bool on) { }

        public virtual void setFanSpeed(int speed) { }

        /// <summary>
        /// Empty in the base; the hasSync flag is not consulted before it is called.
        /// </summary>
        public virtual void sync() { }
    }
}
