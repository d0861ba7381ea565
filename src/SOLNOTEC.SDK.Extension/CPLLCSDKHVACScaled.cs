/*
 * Wraps an HVAC device so the UI can work in Celsius or Fahrenheit whatever unit the device uses.
 * The constructor copies the identity and mode lists and calls refresh. refresh takes a snapshot
 * of the device's state, converts temperatures to the shown unit and rebuilds the setpoint ranges
 * on a grid in that unit; it must be called again to see later device changes. Commands pass
 * straight through to the wrapped device, while setpoints are converted back, rounded to the
 * device's step and clamped to the device's range. The push methods write shown values back into
 * the device's fields without sending any command.
 */
using SOLNOTEC.BaseClass;
using System;

namespace SOLNOTEC.SDK.Extension
{
    public class CPLLCSDKHVACScaled : CPLLCHVACDevice
    {
        private CPLLCHVACDevice _device = null;
        private ICPLLCOwner _owner = null;

        public CPLLCSDKHVACScaled(ICPLLCOwner owner, CPLLCHVACDevice device, bool celsius)
        {
            _device = device;
            _owner = owner;
            isCentigrade = celsius;
            ID = device.ID;
            Name = device.Name;
            Manufacturer = device.Manufacturer;
            Model = device.Model;
            modes = device.modes;
            fanModes = device.fanModes;
            swingModes = device.swingModes;
            smartModes = device.smartModes;
            refresh();
        }

        public CPLLCHVACDevice Device => _device;
        /// <summary>
        /// Logging happens only when the owner is testing or there is no owner; otherwise this
        /// returns null and every ?.Invoke skips its message.
        /// </summary>
        private Action<string> consoleIfTesting() => (_owner?.isTesting ?? true) ? onConsole : null;
        /// <summary>
        /// The setpoint grid of the shown unit is half degrees in Celsius and whole degrees in
        /// Fahrenheit.
        /// </summary>
        private double setpointStep() => isCentigrade ? 0.5 : 1.0;

        public void refresh()
        {
            consoleIfTesting()?.Invoke($"{Name} Refresh from {Device}");
            isOn = Device.isOn;
            isAvailable = Device.isAvailable;
            isInitialized = Device.isInitialized;
            hasThermostat = Device.hasThermostat;
            hasSync = Device.hasSync;
            hasCurrentTemp = Device.hasCurrentTemp;
            hasHumidity = Device.hasHumidity;
            useSingleSetPoint = Device.useSingleSetPoint;
            humidity = Device.humidity;
            hasSlab = Device.hasSlab;
            hasSlabSwitch = Device.hasSlabSwitch;
            slabOn = Device.slabOn;
            hasFloorTemp = Device.hasFloorTemp;
            // Measured temperatures are converted and rounded to one decimal, not to the setpoint
            // grid.
            floorTemp = Math.Round(toShown(Device.floorTemp), 1);
            fanSpeed = Device.fanSpeed;
            currentMode = Device.currentMode;
            currentFanMode = Device.currentFanMode;
            currentSwing = Device.currentSwing;
            currentSmart = Device.currentSmart;
            currentTemp = Math.Round(toShown(Device.currentTemp), 1);
            heat = transpose(Device.heat);
            cool = transpose(Device.cool);
            auto = transpose(Device.auto);
            slab = transpose(Device.slab);
        }

        public double toShown(double value)
        {
            // Equal units pass through unchanged. Shown in Celsius from a Fahrenheit device, 68
            // becomes (68−32)×5/9 = 20; the reverse conversion turns 20 back into 68.
            if (isCentigrade == Device.isCentigrade) return value;
            return isCentigrade ? (value - 32.0) * 5.0 / 9.0 : value * 9.0 / 5.0 + 32.0;
        }

        public double toDevice(double value)
        {
            if (isCentigrade == Device.isCentigrade) return value;
            return isCentigrade ? value * 9.0 / 5.0 + 32.0 : (value - 32.0) * 5.0 / 9.0;
        }

        public double toDevice(double value, SOLNOTECRange range)
        {
            // A range step of zero or less falls back to the grid of the device's unit. For
            // example, a shown 21 °C sent to a Fahrenheit device with step 1 and range 60 to 86
            // becomes 69.8, rounds to 70, and stays 70 after the clamp.
            double step = range.step > 0 ? range.step : Device.isCentigrade ? 0.5 : 1.0;
            return Math.Min(Math.Max(roundToIncrement(toDevice(value), step), range.min), range.max);
        }

        public double toShownSetpoint(double value) => roundToIncrement(toShown(value), setpointStep());

        private SOLNOTECRange transpose(SOLNOTECRange range)
        {
            // The tiny offsets absorb floating-point error, so a bound already on the grid is not
            // moved a step outward. The min rounds up and the max rounds down, keeping both inside
            // the device range: 60–86 °F shown in Celsius gives 15.56 → 16 and 30 → 30, with step
            // 0.5.
            double p = Math.Ceiling(toShown(range.min) / setpointStep() - 0.000001) * setpointStep();
            double q = Math.Floor(toShown(range.max) / setpointStep() + 0.000001) * setpointStep();
            // Max is held at or above min, so a range narrower than one step collapses to a single
            // point instead of inverting.
            return new SOLNOTECRange()
            {
                min = p,
                max = Math.Max(p, q),
                step = setpointStep(),
                value = toShownSetpoint(range.value)
            };
        }

        /// <summary>
        /// Rounds to the nearest multiple, with halves going away from zero, then rounds to two
        /// decimals to trim floating-point noise: 20.25 with step 0.5 gives 40.5 → 41 → 20.5.
        /// </summary>
        private static double roundToIncrement(double value, double increment) => Math.Round(Math.Round(value / increment, MidpointRounding.AwayFromZero) * increment, 2);

        public override void sendModeCommand(string mode)
        {
            consoleIfTesting()?.Invoke("CPLLCSDKHVACScaled " + Name + " sendModeCommand " + mode);
            Device.sendModeCommand(mode);
        }

        public override void sendFanCommand(string command)
        {
            consoleIfTesting()?.Invoke("CPLLCSDKHVACScaled " + Name + " sendFanCommand " + command);
            Device.sendFanCommand(command);
        }

        public override void sendSwingCommand(string command)
        {
            consoleIfTesting()?.Invoke("CPLLCSDKHVACScaled " + Name + " sendSwingCommand " + command);
            Device.sendSwingCommand(command);
        }

        public override void sendSmartCommand(string command)
        {
            consoleIfTesting()?.Invoke("CPLLCSDKHVACScaled " + Name + " sendSmartCommand " + command);
            Device.sendSmartCommand(command);
        }

        public override void setHeatTemp(double temp)
        {
            consoleIfTesting()?.Invoke($"{Name} setHeatTemp {temp}");
            // The bounds come from the device's own range, so the clamp happens in device units
            // after the conversion.
            Device.setHeatTemp(toDevice(temp, Device.heat));
        }

        public override void setCoolTemp(double temp)
        {
            consoleIfTesting()?.Invoke($"{Name} setCoolTemp {temp}");
            Device.setCoolTemp(toDevice(temp, Device.cool));
        }

        public override void setAutoTemp(double temp)
        {
            consoleIfTesting()?.Invoke($"{Name} setAutoTemp {temp}");
            Device.setAutoTemp(toDevice(temp, Device.auto));
        }

        public override void setSlabTemp(double temp)
        {
            consoleIfTesting()?.Invoke($"{Name} setSlabTemp {temp}");
            Device.setSlabTemp(toDevice(temp, Device.slab));
        }

        public override void setSlabOn(bool on)
        {
            consoleIfTesting()?.Invoke($"{Name} setSlabOn {on}");
            Device.setSlabOn(on);
        }

        public override void setFanSpeed(int speed)
        {
            consoleIfTesting()?.Invoke($"{Name} setFanSpeed {speed}");
            Device.setFanSpeed(speed);
        }

        public override void sync()
        {
            consoleIfTesting()?.Invoke("CPLLCSDKHVACScaled " + Name + " sync");
            Device.sync();
        }

        public void pushHeat()
        {
            consoleIfTesting()?.Invoke($"{Name} pushHeat {heat.value}");
            // Writes only into the device's range value; no command is sent.
            Device.heat.value = toDevice(heat.value, Device.heat);
        }

        public void pushCool()
        {
            consoleIfTesting()?.Invoke($"{Name} pushCool {cool.value}");
            Device.cool.value = toDevice(cool.value, Device.cool);
        }

        public void pushAuto()
        {
            consoleIfTesting()?.Invoke($"{Name} pushAuto {auto.value}");
            Device.auto.value = toDevice(auto.value, Device.auto);
        }

        public void pushMode()
        {
            consoleIfTesting()?.Invoke("CPLLCSDKHVACScaled " + Name + " pushMode " + currentMode);
            Device.currentMode = currentMode;
        }
    }
}
