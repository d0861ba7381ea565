/*
 * Keeps the state of a shower: a mode, current and target temperatures, named presets with the
 * active one, and a remaining time. isRunning is derived from mode and is true for any mode other
 * than off and unknown. The on, off and target-temperature methods are empty virtuals for a
 * subclass, and none of them updates mode or targetTemp in the base.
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
    public class SOLNOTECShowerDevice : SOLNOTECBaseDevice {
        private SOLNOTECShowerMode _mode;
        private bool _useFahrenheit = true;
        private double _currentTemp;
        /// <summary>
        /// The target range is 60 to 120 in steps of 1, starting at 100. useFahrenheit defaults to
        /// true, and nothing here converts this range or currentTemp when that flag changes.
        /// </summary>
        private SOLNOTECRange _targetTemp = new SOLNOTECRange { min = 60, max = 120, step = 1, value = 100 };
        private System.Collections.Generic.List<string> _presets = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Starts at -1, which is outside any index of presets, until a driver sets it. activeName
        /// likewise starts empty, and setOn does not check its preset argument against the list.
        /// </summary>
        private int _activePreset = -1;
        private string _activeName = string.Empty;
        private bool _hasTimer;
        private int _timeRemaining;

        public SOLNOTECShowerDevice() { }

        public SOLNOTECShowerMode mode {
            get { return _mode; }
            set { _mode = value; }
        }

        public bool isRunning {
            get { return mode != SOLNOTECShowerMode.off && mode != SOLNOTECShowerMode.unknown; }
        }

        public bool useFahrenheit {
            get { return _useFahrenheit; }
            set { _useFahrenheit = value; }
        }

        public double currentTemp {
            get { return _currentTemp; }
            set { _currentTemp = value; }
        }

        public SOLNOTECRange targetTemp {
            get { return _targetTemp; }
            set { _targetTemp = value; }
        }

        public System.Collections.Generic.List<string> presets {
            get { return _presets; }
            set { _presets = value; }
        }

        public int activePreset {
            get { return _activePreset; }
            set { _activePreset = value; }
        }

        public string activeName {
            get { return _activeName; }
            set { _activeName = value; }
        }

        public bool hasTimer {
            get { return _hasTimer; }
            set { _hasTimer = value; }
        }

        public int timeRemaining {
            get { return _timeRemaining; }
            set { _timeRemaining = value; }
        }

        public virtual void setOn(int preset) { }

        public virtual void setOff() { }

        public virtual void setTargetTemp(double temp) { }
    }
}
