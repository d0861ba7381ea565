/*
 * Converts between a device's raw range and a normalised value from 0 to 1. fromDevice maps raw
 * linearly and clamps the result, and it returns 0 when deviceMin equals deviceMax so that it
 * never divides by zero. toDevice clamps first, then scales and rounds halves away from zero.
 * Example: with 0 to 360, raw 90 gives 0.25, and 0.5 gives 180.
 */
using Crestron.DeviceDrivers.SDK.Reflection;

namespace SOLNOTEC.BaseClass {
    public class SOLNOTECScale {
        private double _deviceMin;
        private double _deviceMax = 100;

        public SOLNOTECScale() { }

        public double deviceMin {
            get { return _deviceMin; }
            set { _deviceMin = value; }
        }

        public double deviceMax {
            get { return _deviceMax; }
            set { _deviceMax = value; }
        }

        public double fromDevice(double raw) {
            if (deviceMax == deviceMin) {
                return 0;
            }

            double normalized = (raw - deviceMin) / (deviceMax - deviceMin);
            if (normalized < 0) {
                return 0;
            }
            if (normalized > 1) {
                return 1;
            }
            return normalized;
        }

        public long toDevice(double value) {
            if (value < 0) {
                value = 0;
            }
            if (value > 1) {
                value = 1;
            }
            return (long)System.Math.Round(
                deviceMin + value * (deviceMax - deviceMin),
                System.MidpointRounding.AwayFromZero);
        }
    }
}
