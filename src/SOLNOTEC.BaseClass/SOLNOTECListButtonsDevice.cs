/*
 * Carries three flags that a driver sets (hasActive, hasInactive, usePress) and that nothing here
 * reads. setPress only logs the index, so a subclass overrides it to act on the press.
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
    public class SOLNOTECListButtonsDevice : SOLNOTECBaseDevice {
        private bool _hasActive;
        private bool _hasInactive;
        private bool _usePress;

        public SOLNOTECListButtonsDevice() { }

        public bool hasActive {
            get { return _hasActive; }
            set { _hasActive = value; }
        }

        public bool hasInactive {
            get { return _hasInactive; }
            set { _hasInactive = value; }
        }

        public bool usePress {
            get { return _usePress; }
            set { _usePress = value; }
        }

        /// <summary>
        /// values is neither logged nor used here. An override that still wants the log line must
        /// call base.setPress.
        /// </summary>
        public virtual void setPress(int index, string[] values) {
            onConsole?.Invoke(string.Format("{0}.setPress({1})", Name, index));
        }
    }
}
