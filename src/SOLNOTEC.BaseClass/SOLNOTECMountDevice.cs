/*
 * Holds what a mount device can do and where it may point. It has flags for positioning, jogging,
 * stop, home and preset saving, a preset count, and elevation and azimuth ranges with a units
 * label. Every movement method is an empty virtual, so the base neither moves anything nor updates
 * the ranges' value fields. A subclass overrides the methods and must write any reported position
 * back into elevation.value and azimuth.value for the properties to follow.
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
    public class SOLNOTECMountDevice : SOLNOTECBaseDevice {
        private bool _hasPosition;
        private bool _hasJog;
        private bool _hasStop;
        private bool _hasHome;
        /// <summary>
        /// Defaults to 0. setPresetRecall and setPresetSave receive an int that the base never
        /// checks against this count.
        /// </summary>
        private int _presets;
        private bool _hasPresetSave;

        /// <summary>
        /// Both ranges start at 0 to 100 with step 1 until a driver sets them. positionUnits is a
        /// free label that nothing here converts with.
        /// </summary>
        private SOLNOTECRange _elevation = new SOLNOTECRange();
        private SOLNOTECRange _azimuth = new SOLNOTECRange();
        private string _positionUnits = string.Empty;

        public SOLNOTECMountDevice() { }

        public bool hasPosition {
            get { return _hasPosition; }
            set { _hasPosition = value; }
        }

        public SOLNOTECRange elevation {
            get { return _elevation; }
            set { _elevation = value; }
        }

        public SOLNOTECRange azimuth {
            get { return _azimuth; }
            set { _azimuth = value; }
        }

        public string positionUnits {
            get { return _positionUnits; }
            set { _positionUnits = value; }
        }

        public bool hasJog {
            get { return _hasJog; }
            set { _hasJog = value; }
        }

        public bool hasStop {
            get { return _hasStop; }
            set { _hasStop = value; }
        }

        public bool hasHome {
            get { return _hasHome; }
            set { _hasHome = value; }
        }

        public int presets {
            get { return _presets; }
            set { _presets = value; }
        }

        public bool hasPresetSave {
            get { return _hasPresetSave; }
            set { _hasPresetSave = value; }
        }

        public virtual void setJogUp() { }

        public virtual void setJogDown() { }

        public virtual void setJogLeft() { }

        public virtual void setJogRight() { }

        public virtual void setStop() { }

        public virtual void setHome() { }

        public virtual void setPosition(double elev, double azim) { }

        public virtual void setPresetRecall(int preset) { }

        public virtual void setPresetSave(int preset) { }
    }
}
