/*
 * Maps on and off onto the relay contacts: setOn logs and calls setClose, and setOff logs and
 * calls setOpen. A subclass that overrides only setOpen and setClose therefore gets working on and
 * off.
 */
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.Reflection;
using Crestron.DeviceDrivers.SDK.UI.Base;

namespace SOLNOTEC.BaseClass {
    public class SOLNOTECRelayDevice : SOLNOTECBaseDeviceOpenCloseStop {
        public SOLNOTECRelayDevice() { }

        public virtual void setOpen() { }

        public virtual void setClose() { }

        public virtual void setOn() {
            onConsole?.Invoke(Name + ".setOn()");
            setClose();
        }

        public virtual void setOff() {
            onConsole?.Invoke(Name + ".setOff()");
            setOpen();
        }
    }
}
