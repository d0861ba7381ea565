/*
 * Mutable bounds, step and current value, defaulting to 0 to 100 in steps of 1 with value 0.
 * Nothing enforces min ≤ value ≤ max or aligns value to step. ToString prints all four fields, for
 * example { min: 0, max: 100, step: 1, value: 0 }.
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
    public class SOLNOTECRange {
        private double _min;
        private double _max = 100;
        private double _step = 1;
        private double _value;

        public SOLNOTECRange() { }

        public double min {
            get { return _min; }
            set { _min = value; }
        }

        public double max {
            get { return _max; }
            set { _max = value; }
        }

        public double step {
            get { return _step; }
            set { _step = value; }
        }

        public double value {
            get { return _value; }
            set { _value = value; }
        }

        public override string ToString() {
            return string.Format("{{ min: {0}, max: {1}, step: {2}, value: {3} }}", min, max, step, value);
        }
    }
}
