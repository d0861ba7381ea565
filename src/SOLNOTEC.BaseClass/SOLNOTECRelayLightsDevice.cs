/*
 * Extends the relay with three independent SOLNOTECSubLight objects and empty virtual on, off and
 * level methods. Each method takes the target light as an argument, so one override can serve all
 * three by acting on whichever object is passed.
 */
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.Reflection;
using Crestron.DeviceDrivers.SDK.UI.Base;

namespace SOLNOTEC.BaseClass {
    public class SOLNOTECRelayLightsDevice : SOLNOTECRelayDevice {
        /// <summary>
        /// Each starts as its own new instance, so none is null until a caller replaces it.
        /// </summary>
        private SOLNOTECSubLight _light = new SOLNOTECSubLight();
        private SOLNOTECSubLight _upLight = new SOLNOTECSubLight();
        private SOLNOTECSubLight _downLight = new SOLNOTECSubLight();

        public SOLNOTECRelayLightsDevice() { }

        public SOLNOTECSubLight light {
            get { return _light; }
            set { _light = value; }
        }

        public SOLNOTECSubLight upLight {
            get { return _upLight; }
            set { _upLight = value; }
        }

        public SOLNOTECSubLight downLight {
            get { return _downLight; }
            set { _downLight = value; }
        }

        public virtual void setLightOn(SOLNOTECSubLight target) { }

        public virtual void setLightOff(SOLNOTECSubLight target) { }

        public virtual void setLightLevel(SOLNOTECSubLight target, double level) { }
    }
}
