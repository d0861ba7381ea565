using System;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// The emulated ramp of the Link-iT lights, for devices without native ramping.
    /// </summary>
    public partial class CPLLCSDKDeviceLight
    {
        #region Emulated Ramp

        /// <summary>
        /// One 250 ms ramp step of the intensity: ±1 %, clamped to 0..1; the ramp stops at the bound.
        /// </summary>
        /// <param name="up">Ramp direction</param>
        private void intensityRampTimedout(bool up)
        {
            double next = Math.Max(0.0, Math.Min(1.0, lastIntensity() + (up ? 0.01 : -0.01)));

            onConsole?.Invoke($"[{this.device().Name}] intensityRampTimedout up:{up} from:{lastIntensity()} to:{next} isLicensed:{owner().isLicensed}");

            if (!owner().isLicensed || next == lastIntensity())
            {
                rampTimer()?.Dispose();
                return;
            }

            setIntensity(next, null);

            if (next <= 0.0 || next >= 1.0)
                rampTimer()?.Dispose();
        }

        /// <summary>
        /// One 250 ms ramp step of the temperature by delta, clamped to the CCT range; the ramp stops at the bound.
        /// </summary>
        /// <param name="up">Ramp direction</param>
        /// <param name="delta">Signed step in Kelvin</param>
        private void temperatureRampTimedout(bool up, long delta)
        {
            long min = (long)(cctRange().Minimum ?? this.device().cct.min), max = (long)(cctRange().Maximum ?? this.device().cct.max);
            long next = Math.Max(min, Math.Min(max, lastTemperature() + delta));

            onConsole?.Invoke($"[{this.device().Name}] temperatureRampTimedout up:{up} from:{lastTemperature()} to:{next} isLicensed:{owner().isLicensed}");

            if (!owner().isLicensed || !this.device().isOn || next == lastTemperature())
            {
                rampTimer()?.Dispose();
                return;
            }

            setTemperature(next, null);

            if (next <= min || next >= max)
                rampTimer()?.Dispose();
        }

        #endregion
    }
}
