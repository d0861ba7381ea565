/*
 * Presents one HVAC device as a thermostat UI element and keeps its heat, cool and auto setpoints
 * and its mode in step across four places: local fields, the device, saved storage and bound UI
 * properties. Saved keys, property names, action names and event names are all built from
 * solnotecName. The setup calls run in an order: establishProperties fills the value-type string
 * through setValueRange, establishActions then passes that string on, and establishEvents turns
 * device events on. Restored or polled values go through setMode and checkThreshold. UI edits go
 * through valueAction into the handle*Setpoint methods, which push, save and notify.
 */
using System;
using System.Linq;
using SOLNOTEC.BaseClass;
using Crestron.DeviceDrivers.EntityModel.Data;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// T is the setpoint type and goes through Convert.ChangeType. When T is long, ranges and
    /// conversions use integers; any other T takes the double path.
    /// </summary>
    public class CPLLCSDKExtensionUIThermostat<T> : CPLLCSDKExtensionUIBase, IThermostat
    {
        public Action onHeatSetpointChanged { get; set; }

        public Action onCoolSetpointChanged { get; set; }

        public Action onAutoSetpointChanged { get; set; }

        /// <summary>
        /// Invoked by every handle*Setpoint method inside its batched update, just before the
        /// setpoint-specific callback.
        /// </summary>
        public Action onSetpointChanged { get; set; }

        /// <summary>
        /// Receives the lowercased mode, and only when setMode is called with trigger true.
        /// </summary>
        public Action<string> onModeChanged { get; set; }

        public int totalIDs { get; set; } = 1;
        public T Min { get; set; }
        public T Max { get; set; }
        public T Step { get; set; }
        /// <summary>
        /// The setpoint that belongs to the current mode. setMode and the handlers set it.
        /// getDouble and getLong convert it, and updateUI shows it as the temperature when the
        /// device has no current temperature.
        /// </summary>
        public T Value { get; set; }
        /// <summary>
        /// Comes from the device in updateDeviceValues or from setCurrentTemp. checkThreshold
        /// compares it against the active setpoint.
        /// </summary>
        public T currentTemp { get; set; }

        /// <summary>
        /// The device given at construction, which may be a CPLLCSDKHVACScaled wrapper. getDevice
        /// unwraps it; getHVAC does not.
        /// </summary>
        private CPLLCHVACDevice hvac { get; set; }

        /// <summary>
        /// Holds "LONG" or "DOUBLE" once setValueRange has run. Until then it is null, which is the
        /// value establishActions would pass on if it ran first.
        /// </summary>
        private string pTypeValue { get; set; }
        private string pTypeIcon { get; set; }
        private string pTypeLabel { get; set; }
        private T pHeatSetpoint { get; set; }
        private T pCoolSetpoint { get; set; }
        private T pAutoSetpoint { get; set; }
        private string pMode { get; set; }

        /// <summary>
        /// Holds 2 after triggerOn and 3 after triggerOff. It starts at 0, so the first trigger of
        /// either kind raises its event.
        /// </summary>
        private int pMemory { get; set; }

        /// <summary>
        /// Sign of the last temperature comparison that raised an event: -1 below, 1 above, 0 after
        /// reset.
        /// </summary>
        private int pLastCompare { get; set; } = 0;
        /// <summary>
        /// The mode seen by the previous checkThreshold. A difference resets pLastCompare.
        /// </summary>
        private string pTypeModeHeatCoolLastStored { get; set; } = string.Empty;

        //FR: Use to track the diff heat vs cool
        private bool heatChanging { get; set; }
        /// <summary>
        /// These flags decide whether a property set action reaches its handler or is reverted.
        /// pPropertyVisibleChange sets them.
        /// </summary>
        private bool coolChanging { get; set; }
        private bool autoChanging { get; set; }

        /// <summary>
        /// Each property is recomputed on every access, so every saved key follows the current
        /// solnotecName and keys stay apart between thermostats with different names.
        /// </summary>
        private string SavedSettingHeatFormat { get => string.Format("$HVH%{0}$", solnotecName); }
        private string SavedSettingCoolFormat { get => string.Format("$HVC%{0}$", solnotecName); }
        private string SavedSettingAutoFormat { get => string.Format("$HVA%{0}$", solnotecName); }
        private string SavedSettingModeFormat { get => string.Format("$HV%{0}$", solnotecName); }
        /// <summary>
        /// UI property names. The *RangeFormat properties carry DriverEntityValueRange limits, and
        /// the setpoint and temperature properties are bound to them.
        /// </summary>
        private string pHeatingRangeFormat { get => string.Format("$HR%{0}$", solnotecName); }
        private string pCoolingRangeFormat { get => string.Format("$CR%{0}$", solnotecName); }
        private string pHeatingPropertyFormat { get => string.Format("$HP%{0}$", solnotecName); }
        private string pCoolingPropertyFormat { get => string.Format("$CP%{0}$", solnotecName); }
        private string pAutoPropertyFormat { get => string.Format("$AP%{0}$", solnotecName); }
        private string pTemperatureFormat { get => string.Format("$CT%{0}$", solnotecName); }
        private string pDeviceLabelSmallFormat { get => string.Format("$DLS%{0}$", solnotecName); }
        private string pHeatingVisibleFormat { get => string.Format("$HNT%{0}$", solnotecName); }
        private string pCoolingVisibleFormat { get => string.Format("$CNT%{0}$", solnotecName); }
        private string pAutoVisibleFormat { get => string.Format("$ANT%{0}$", solnotecName); }
        private string pLabelFormat { get => string.Format("$LB%{0}$", solnotecName); }
        private string pLabelSmallFormat { get => string.Format("$LS%{0}$", solnotecName); }
        private string pDeviceLabelFormat { get => string.Format("$DLB%{0}$", solnotecName); }
        private string pNoEquipmentLabelFormat { get => string.Format("$NELB%{0}$", solnotecName); }
        /// <summary>
        /// Names of the sequence actions registered in establishActions.
        /// </summary>
        private string pHeatingActionFormat { get => string.Format("$SHP%{0}$", solnotecName); }
        private string pCoolingActionFormat { get => string.Format("$SCP%{0}$", solnotecName); }
        private string pAutoActionFormat { get => string.Format("$SAP%{0}$", solnotecName); }
        /// <summary>
        /// Event names registered in establishEvents and raised by checkThreshold, triggerOn and
        /// triggerOff.
        /// </summary>
        private string pTempEventFormat { get => string.Format("{0}.TempHoldSet", solnotecName); }
        private string pPressEventFormat { get => string.Format("{0}.TempPressSet", solnotecName); }
        private string pRiseAboveEventFormat { get => string.Format("{0}.currentTemp.Above", solnotecName); }
        private string pFallBelowEventFormat { get => string.Format("{0}.currentTemp.Below", solnotecName); }

        /// <summary>
        /// The device is handed to the base through setDevice and is also kept here through
        /// setHVAC, so both sides see the same instance.
        /// </summary>
        public CPLLCSDKExtensionUIThermostat(ICPLLCOwner owner, CPLLCHVACDevice device, CPLLCSDKDeviceSettings settings, int id)
        {
            //FR: Setting of the private fields
            setOwner(owner);
            setDevice(device);
            setSettings(settings);
            setCoverType(settings.coverType);
            setId(id);

            Prefix = "TH";
            setHVAC(device);
        }

        private CPLLCHVACDevice getHVAC()
        {
            return hvac;
        }

        private void setHVAC(CPLLCHVACDevice b)
        {
            hvac = b;
        }

        private string getTypeValue()
        {
            return pTypeValue;
        }

        private void setTypeValue(string b)
        {
            pTypeValue = b;
        }

        private string getTypeIcon()
        {
            return pTypeIcon;
        }

        private void setTypeIcon(string b)
        {
            pTypeIcon = b;
        }

        private string getTypeLabel()
        {
            return pTypeLabel;
        }

        private void setTypeLabel(string b)
        {
            pTypeLabel = b;
        }

        private T getHeatSetpoint()
        {
            return pHeatSetpoint;
        }

        private void setHeatSetpoint(T b)
        {
            pHeatSetpoint = b;
        }

        private T getCoolSetpoint()
        {
            return pCoolSetpoint;
        }

        private void setCoolSetpoint(T b)
        {
            pCoolSetpoint = b;
        }

        private T getAutoSetpoint()
        {
            return pAutoSetpoint;
        }

        private void setAutoSetpoint(T b)
        {
            pAutoSetpoint = b;
        }

        private string getCurrentMode()
        {
            return pMode;
        }

        private void setCurrentMode(string b)
        {
            pMode = b;
        }

        private int getMemory()
        {
            return pMemory;
        }

        private void setMemory(int b)
        {
            pMemory = b;
        }

        private int getLastCompare()
        {
            return pLastCompare;
        }

        private void setLastCompare(int b)
        {
            pLastCompare = b;
        }

        private string getDeviceModeStorage()
        {
            return pTypeModeHeatCoolLastStored;
        }

        private void setDeviceModeStorage(string b)
        {
            pTypeModeHeatCoolLastStored = b;
        }

        private bool getHeatChanging()
        {
            return heatChanging;
        }

        private void setHeatChanging(bool b)
        {
            heatChanging = b;
        }

        private bool getCoolChanging()
        {
            return coolChanging;
        }

        private void setCoolChanging(bool b)
        {
            coolChanging = b;
        }

        private bool getAutoChanging()
        {
            return autoChanging;
        }

        private void setAutoChanging(bool b)
        {
            autoChanging = b;
        }

        public string getIcon()
        {
            return getTypeIcon();
        }

        public string getLabel()
        {
            return getTypeLabel();
        }

        public double getDouble()
        {
            return Convert.ToDouble(Value);
        }

        public long getLong()
        {
            return Convert.ToInt64(Value);
        }

        private bool isTypeLong()
        {
            return typeof(T) == typeof(long);
        }

        /// <summary>
        /// Null when the device is not a CPLLCSDKHVACScaled wrapper. Each ?. call on the result is
        /// then skipped.
        /// </summary>
        private CPLLCSDKHVACScaled getScaledDevice()
        {
            return getHVAC() as CPLLCSDKHVACScaled;
        }

        /// <summary>
        /// Returns the wrapped inner device when there is one, otherwise the device itself. getHVAC
        /// therefore holds values on the shown scale, and getDevice holds them on the device's own
        /// scale.
        /// </summary>
        private CPLLCHVACDevice getDevice()
        {
            return getScaledDevice()?.Device ?? getHVAC();
        }

        /// <summary>
        /// True when the underlying device is not centigrade. In that case saved setpoints are read
        /// and written as long.
        /// </summary>
        private bool isScaled()
        {
            return getDevice().isCentigrade == false;
        }

        public override void Dispose()
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::Dispose");
        }

        //FR: Private in the Base class //FR: Only done for the logic UI (the initialize of the properties) and retrieve values from the device
        public override void establishAttributes()
        {
            //FR: Data retrieved from the device
            var heat = getDevice().heat.value;
            // Values come from the underlying device scale, not the wrapper.
            var cool = getDevice().cool.value;
            var auto = getDevice().auto.value;
            var mode = getDevice().currentMode;

            //FR: Debug 
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::establishAttributes - Heat/Cool/Auto/Mode: {heat}/{cool}/{auto}/{mode}");

            //FR: Store the value on the system local storage
            if (isScaled())
            {
                // The long cast truncates toward zero, so 72.6 is saved as 72.
                addSaved(SavedSettingHeatFormat, (long)heat);
                addSaved(SavedSettingCoolFormat, (long)cool);
                addSaved(SavedSettingAutoFormat, (long)auto);
            }
            else
            {
                addSaved(SavedSettingHeatFormat, heat);
                addSaved(SavedSettingCoolFormat, cool);
                addSaved(SavedSettingAutoFormat, auto);
            }
            // The mode is saved exactly as the device reports it. setMode later lowercases it.
            addSaved(SavedSettingModeFormat, mode);
        }

        //FR: Private in the Base class //FR: Only done for the logic UI (the initialize of the properties) and retrieve values from the system local storage
        public override void retrieveAttributes()
        {
            // useSaveState chooses the source. When false, setpoints and mode come from the
            // device; when true, they come from saved storage and are written back into the
            // device.
            var useSavedState = getSettings().useSaveState;
            // An empty saved mode makes setMode return early, which leaves the current mode, icon
            // and label unchanged.
            var mode = useSavedState ? getSaved(SavedSettingModeFormat, string.Empty) : getHVAC().currentMode;

            //FR: Debug 
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::retrieveAttributes - [useSavedState: {useSavedState}] Value: {mode}");

            //FR: Initialisation of the HVACDevice values by reading the value from the device as the values from the system considered as obselete
            if (useSavedState == false)
            {
                //FR: Load the device value to the local UI
                setHeatSetpoint(convertValue(getHVAC().heat.value));
                // The wrapper holds shown-scale values, so no toShownSetpoint conversion is needed
                // here.
                setCoolSetpoint(convertValue(getHVAC().cool.value));
                setAutoSetpoint(convertValue(getHVAC().auto.value));

                // trigger false keeps onModeChanged silent. setMode still stores the mode and runs
                // triggerOn or triggerOff.
                setMode(mode, false);

                // Returning here keeps the saved-state restore below from overwriting device
                // values.
                return;
            }

            //FR: Load the system stored value to the local UI
            var heat = convertStoreValue(SavedSettingHeatFormat);
            // Saved values are on the device scale and fall back to 0 when passed to getSaved.
            var cool = convertStoreValue(SavedSettingCoolFormat);
            var auto = convertStoreValue(SavedSettingAutoFormat);

            //FR: Load the system stored value to the device ready for processing
            setHeatSetpoint(convertValue(getScaledDevice()?.toShownSetpoint(heat) ?? heat));
            // toShownSetpoint turns a device-scale value into the shown scale for local fields.
            // Without a wrapper the raw value is kept.
            setCoolSetpoint(convertValue(getScaledDevice()?.toShownSetpoint(cool) ?? cool));
            setAutoSetpoint(convertValue(getScaledDevice()?.toShownSetpoint(auto) ?? auto));

            //FR: Convert values for the HVAC interface
            getDevice().heat.value = heat;
            // The underlying device takes the raw stored values, while the wrapper takes
            // shown-scale values just below.
            getDevice().cool.value = cool;
            getDevice().auto.value = auto;

            //FR: Forcing the value
            if (getScaledDevice() != null)
            {
                // Writes the converted local setpoints into the wrapper's own fields so both
                // scales agree.
                getScaledDevice().heat.value = Convert.ToDouble(getHeatSetpoint());
                getScaledDevice().cool.value = Convert.ToDouble(getCoolSetpoint());
                getScaledDevice().auto.value = Convert.ToDouble(getAutoSetpoint());
            }

            //FR: Restore the saved mode also to the device
            var matchMode = getHVAC().modes.Keys.FirstOrDefault(b => string.Equals(b, mode, StringComparison.OrdinalIgnoreCase));
            // The saved mode is matched against the wrapper's mode keys ignoring case, and the
            // key's own casing is written to both devices. With no match the devices keep their
            // mode, but setMode below still applies the saved one locally.
            if (matchMode != null)
            {
                getDevice().currentMode = matchMode;
                getHVAC().currentMode = matchMode;
            }

            setMode(mode, false);
        }

        /// <summary>
        /// Convert.ChangeType throws when the value can't become T. For long T it rounds half to
        /// even, so 21.5 becomes 22 and 22.5 becomes 22.
        /// </summary>
        private static T convertConstValue(object value)
        {
            return (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// For long T the double is truncated first, so 21.9 becomes 21. This differs from calling
        /// convertConstValue directly, as updateDeviceValues does.
        /// </summary>
        private T convertValue(double value)
        {
            if (isTypeLong())
            {
                return convertConstValue((long)value);
            }

            return convertConstValue(value);
        }

        /// <summary>
        /// Reads the key with a fallback of the same type as it was saved with, long when scaled
        /// and double otherwise, and widens the result to double.
        /// </summary>
        private double convertStoreValue(string key)
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::convertStoreValue - key: {key}, isScaled: {isScaled()}");

            if (isScaled())
            {
                return getSaved(key, (long)0);
            }
            else
            {
                return getSaved(key, (double)0);
            }
        }

        /// <summary>
        /// toDevice converts the shown value back to the device scale within range. When scaled,
        /// the result is rounded half away from zero, so 72.5 is saved as 73.
        /// </summary>
        private void convertSaveValue(string key, T value, SOLNOTECRange range)
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::convertSaveValue - key: {key}, value: {value}");

            var saveValue = getScaledDevice()?.toDevice(Convert.ToDouble(value), range) ?? Convert.ToDouble(value);
            if (isScaled())
            {
                storeSaved(key, (long)Math.Round(saveValue, MidpointRounding.AwayFromZero));
            }
            else
            {
                storeSaved(key, saveValue);
            }
        }

        //FR: Define the properties attached to the units (the objet UI)
        public void establishProperties(SOLNOTECRange heat, SOLNOTECRange cool)
        {
            //FR: Debug <heat-min/max/step> --- <cool-min/max/step>
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::establishProperties - <{heat}> --- <{cool}>");

            // The range properties must exist before setValueRange sets them.
            addProperty<DriverEntityValueRange>(pHeatingRangeFormat);
            addProperty<DriverEntityValueRange>(pCoolingRangeFormat);
            setValueRange(heat, cool);
            addProperty<string>(pLabelFormat);
            addProperty<string>(pLabelSmallFormat);
            addProperty<string>(pDeviceLabelFormat);

            // The setpoint properties are bound to range property names. Auto and the temperature
            // reading reuse the heating range.
            addProperty<T>(pHeatingPropertyFormat, pHeatingRangeFormat);
            addProperty<T>(pCoolingPropertyFormat, pCoolingRangeFormat);
            addProperty<T>(pAutoPropertyFormat, pHeatingRangeFormat);

            addProperty<bool>(pHeatingVisibleFormat);
            addProperty<bool>(pCoolingVisibleFormat);
            addProperty<bool>(pAutoVisibleFormat);

            addProperty<T>(pTemperatureFormat, pHeatingRangeFormat);
            addProperty<string>(pNoEquipmentLabelFormat);

            // The base class adds its own properties between these steps. The small device label
            // is added after them.
            base.establishProperties();

            addProperty<string>(pDeviceLabelSmallFormat);
        }

        /// <summary>
        /// Undoes establishProperties and establishActions. It removes the set commands created by
        /// addSetAction, then the sequence actions, then every property, including the base's
        /// prVisible and prEnable.
        /// </summary>
        public void removeProperties()
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::removeProperties");

            foreach (var item in new string[] { pHeatingPropertyFormat, pCoolingPropertyFormat, pAutoPropertyFormat })
            {
                removeAction(setCommand(item));
            }

            removeAction(pHeatingActionFormat);
            removeAction(pCoolingActionFormat);
            removeAction(pAutoActionFormat);

            foreach (var item in new string[] { pHeatingRangeFormat, pCoolingRangeFormat,
                                               pLabelFormat, pLabelSmallFormat, pDeviceLabelFormat,
                                               pHeatingPropertyFormat, pCoolingPropertyFormat, pAutoPropertyFormat,
                                               pHeatingVisibleFormat, pCoolingVisibleFormat, pAutoVisibleFormat,
                                               pTemperatureFormat, pNoEquipmentLabelFormat,
                                               prVisible, prEnable,
                                               pDeviceLabelSmallFormat})
            {
                removeProperty(item);
            }
        }

        /// <summary>
        /// Applies the heat and cool limits to the range properties, adjusted for dual setpoints.
        /// </summary>
        private void setValueRange(SOLNOTECRange heat, SOLNOTECRange cool)
        {
            //FR: Debug <heat-min/max/step> --- <cool-min/max/step>
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::setValueRange - <{heat}> --- <{cool}>");

            //FR: Heat cheat
            var cheatHeat = heat.max;
            var cheatCool = cool.min;

            //FR: Set up some offset to the Min/Max due to the fact a single setpoint possess only one setpoint => As manage on SDK v4
            if (getHVAC().useSingleSetPoint == false)
            {
                // With dual setpoints, heat may not reach cool's max and cool may not start at
                // heat's min. With heat 50..90 and cool 50..90, step 1, heat becomes 50..89 and
                // cool becomes 51..90. With a single setpoint the limits pass through unchanged.
                if (cheatHeat >= cool.max)
                {
                    cheatHeat = cool.max - heat.step;
                }

                if (cheatCool <= heat.min)
                {
                    cheatCool = heat.min + cool.step;
                }
            }

            if (isTypeLong())
            {
                // The long casts truncate fractional limits and steps.
                setProperty<DriverEntityValueRange>(pHeatingRangeFormat, new DriverEntityValueRange((long)heat.min, (long)cheatHeat, (long)heat.step));
                setProperty<DriverEntityValueRange>(pCoolingRangeFormat, new DriverEntityValueRange((long)cheatCool, (long)cool.max, (long)cool.step));

                setTypeValue("LONG");
            }
            else
            {
                setProperty<DriverEntityValueRange>(pHeatingRangeFormat, new DriverEntityValueRange(heat.min, cheatHeat, heat.step));
                setProperty<DriverEntityValueRange>(pCoolingRangeFormat, new DriverEntityValueRange(cheatCool, cool.max, cool.step));

                setTypeValue("DOUBLE");
            }
        }

        public override void establishActions()
        {
            // Each sequence action is removed before its conditional add, so a repeated call
            // replaces the earlier one and an action whose condition no longer holds is not left
            // behind.
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::establishActions - v4 Single setpoint: {getHVAC().useSingleSetPoint}");

            var singleSetpoint = getHVAC().useSingleSetPoint;

            removeAction(pHeatingActionFormat);
            // The heat and cool actions need the exact keys "heat_reset" and "cool_reset" plus
            // dual setpoints. The auto action needs "Auto" or a single setpoint.
            if (getHVAC().modes.ContainsKey("heat_reset") && !singleSetpoint)
            {
                addSequenceAction<T>(pHeatingActionFormat, "Set Heat Setpoint", "Set Heat Setpoint", handleHeatSetpoint, getTypeValue(), pHeatingRangeFormat, null);
            }

            removeAction(pCoolingActionFormat);
            if (getHVAC().modes.ContainsKey("cool_reset") && !singleSetpoint)
            {
                addSequenceAction<T>(pCoolingActionFormat, "Set Cool Setpoint", "Set Cool Setpoint", handleCoolSetpoint, getTypeValue(), pCoolingRangeFormat, null);
            }

            //FR: Managing the v4 deadzone phase out
            removeAction(pAutoActionFormat);
            if (getHVAC().modes.ContainsKey("Auto") || singleSetpoint)
            {
                // In single-setpoint mode this is the only setpoint action, so it is labeled "Set
                // Setpoint". It uses the heating range.
                addSequenceAction<T>(pAutoActionFormat, singleSetpoint ? "Set Setpoint" : "Set Auto Setpoint", "Set Auto Setpoint", handleAutoSetpoint, getTypeValue(), pHeatingRangeFormat, null);
            }

            // The set actions are registered every time. Whether a set goes through is decided
            // later, in valueAction, from the *Changing flags.
            addSetAction<T>(pHeatingPropertyFormat, heatAction);
            addSetAction<T>(pCoolingPropertyFormat, coolAction);
            addSetAction<T>(pAutoPropertyFormat, autoAction);
        }

        /// <summary>
        /// A value sent to a setpoint that is not active for the current mode is refused by writing
        /// the stored setpoint back into the property. This undoes the UI's change.
        /// </summary>
        private void valueAction(bool changing, string propertyFormat, T originalSetpoint, T value, Action<T> setpointAction)
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::valueAction - Saving Var/Value/isActive: {propertyFormat}/{value}/{changing}");

            //FR: Restore the device orignal setup since the system (Toggle button) is dependant of the state
            if (changing)
            {
                //FR: Set the local variable (to the UI)
                setpointAction(value);
            }
            else
            {
                //FR: Restore the value
                setProperty<T>(propertyFormat, originalSetpoint);
            }
        }

        /// <summary>
        /// Order of steps: store locally, mirror to Value, write to the wrapper from Value, push to
        /// the device, save on the device scale using the underlying heat range, then update the UI
        /// and notify inside one batch. Calls are ignored while isActive is false.
        /// </summary>
        protected virtual void handleHeatSetpoint(T value)
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::handleHeatSetpoint called - Value/isActive: {value}/{isActive}");
            if (isActive == false)
            {
                return;
            }

            //FR: Local setting (also push to the device)
            setHeatSetpoint(value);
            Value = value;

            getHVAC().heat.value = getDouble();

            getScaledDevice()?.pushHeat();

            convertSaveValue(SavedSettingHeatFormat, getHeatSetpoint(), getDevice().heat);
            // The batch groups the property change with the callbacks that may set more
            // properties.
            using (getOwner().Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                //FR: Local UI update
                setProperty<T>(pHeatingPropertyFormat, getHeatSetpoint());            //FR: Value as of change

                onSetpointChanged?.Invoke();
                onHeatSetpointChanged?.Invoke();
            }
        }

        /// <summary>
        /// Same sequence as handleHeatSetpoint, using the cool setpoint, the cool range and
        /// pushCool.
        /// </summary>
        protected virtual void handleCoolSetpoint(T value)
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::handleCoolSetpoint called - Value/isActive: {value}/{isActive}");
            if (isActive == false)
            {
                return;
            }

            //FR: Local setting (also push to the device)
            setCoolSetpoint(value);
            Value = value;

            getHVAC().cool.value = getDouble();

            getScaledDevice()?.pushCool();

            convertSaveValue(SavedSettingCoolFormat, getCoolSetpoint(), getDevice().cool);
            using (getOwner().Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                //FR: Local UI update
                setProperty<T>(pCoolingPropertyFormat, getCoolSetpoint());            //FR: Value as of change

                onSetpointChanged?.Invoke();
                onCoolSetpointChanged?.Invoke();
            }
        }

        /// <summary>
        /// Same sequence as handleHeatSetpoint, using the auto setpoint, the auto range and
        /// pushAuto.
        /// </summary>
        protected virtual void handleAutoSetpoint(T value)
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::handleAutoSetpoint called - Value/isActive: {value}/{isActive}");
            if (isActive == false)
            {
                return;
            }

            //FR: Local setting (also push to the device)
            setAutoSetpoint(value);
            Value = value;

            getHVAC().auto.value = getDouble();

            getScaledDevice()?.pushAuto();

            convertSaveValue(SavedSettingAutoFormat, getAutoSetpoint(), getDevice().auto);
            using (getOwner().Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                //FR: Local UI update
                setProperty<T>(pAutoPropertyFormat, getAutoSetpoint());            //FR: Value as of change

                onSetpointChanged?.Invoke();
                onAutoSetpointChanged?.Invoke();
            }
        }

        public override void establishEvents()
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::establishEvents");

            // Adding events, using the 'addEvent' method
            addEvent(pTempEventFormat, "When the setpoint is reached");
            addEvent(pPressEventFormat, "When the setpoint has been pressed/changed");
            addEvent(pRiseAboveEventFormat, "When the current temperature is rise above the threshold");
            addEvent(pFallBelowEventFormat, "When the current temperature is fall bellow the threshold");

            // Turns on the device-event flag that checkThreshold, triggerOn and triggerOff check
            // before raising.
            setDeviceEvent(true);
        }

        private void checkThreshold()
        {
            // Raises an above or below event only when the temperature crosses to the other side
            // of the active setpoint. With setpoint 70, readings of 68, 69, 70 and 71 raise
            // "Below" at 68 and "Above" at 71. A reading of 69 repeats -1, and 70 compares equal,
            // so neither raises an event.
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::checkThreshold - Mode/Temp/Stored/hasCurrentTemp: {getCurrentMode()}/{currentTemp}/{getLastCompare()}/{getHVAC().hasCurrentTemp}");

            //FR: Bypass in case of no temperature value
            if (getHVAC().hasCurrentTemp == false)
            {
                return;
            }

            //FR: Reset in case of mode change
            if (getCurrentMode() != getDeviceModeStorage())
            {
                // A new mode starts from 0, so the first reading on either side raises an event.
                setDeviceModeStorage(getCurrentMode());
                setLastCompare(0);
            }

            double threshold;
            int compare;

            var singleSetpoint = getHVAC().useSingleSetPoint;
            // "heat_reset" uses the heat setpoint. "cool_reset", "off", "fan" and any other mode
            // return without checking. "auto" always uses the auto setpoint.
            switch (getCurrentMode())
            {
                case "cool":
                    threshold = Convert.ToDouble(singleSetpoint ? getAutoSetpoint() : getCoolSetpoint());
                    break;
                case "heat":
                case "heat_reset":
                    threshold = Convert.ToDouble(singleSetpoint ? getAutoSetpoint() : getHeatSetpoint());
                    break;
                case "auto":
                    threshold = Convert.ToDouble(getAutoSetpoint());
                    break;
                default:
                    return;
            }

            var temperature = Convert.ToDouble(currentTemp);
            // An exact match gives 0, which never raises an event and leaves the stored sign as it
            // was.
            compare = temperature > threshold ? 1 : temperature < threshold ? -1 : 0;

            //FR: No trigger if not change
            if (compare == 0 || compare == getLastCompare())
            {
                return;
            }

            //FR: Storage of the current
            setLastCompare(compare);

            // The sign is stored even when device events are off, so turning them on later doesn't
            // fire on a past crossing.
            if (getDeviceEvent())
            {
                raiseEvent(compare > 0 ? pRiseAboveEventFormat : pFallBelowEventFormat);
            }
        }

        /// <summary>
        /// Raises TempHoldSet only on a change into the on state. A series of non-off setMode calls
        /// raises it once, until triggerOff runs.
        /// </summary>
        public void triggerOn()
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::triggerOn");

            if (getMemory() != 2 && getDeviceEvent())
            {
                raiseEvent(pTempEventFormat);
            }

            setMemory(2);
        }

        public void triggerOff()
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::triggerOff");

            // Raises TempPressSet only on a change into the off state, and this does not depend on
            // how many times "off" is set.
            if (getMemory() != 3 && getDeviceEvent())
            {
                raiseEvent(pPressEventFormat);
            }

            setMemory(3);
        }

        public override string createUI(int indent = 15)
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::createUI - <{indent}> --- <{getTypeValue()}>");

            // Builds the layout string: a header row bound to the label properties, then one row
            // per setpoint binding its value and visibility, a temperature row, and a closing row
            // with the shared attributes from uiCommon. Inner rows are indented three more than
            // the header.
            var ui_json = CPLLCSDKUIX.uiBeginOfLine("thermostat", indent) +
                          CPLLCSDKUIX.uiId(Id) + CPLLCSDKUIX.uiBound("subpnl", pLabelFormat) + CPLLCSDKUIX.uiBound("visible", pDeviceLabelFormat) + CPLLCSDKUIX.uiEndofLine(false) +
                          CPLLCSDKUIX.uiBeginOfLine(indent + 3) +
                          CPLLCSDKUIX.uiBound("range", pHeatingPropertyFormat) + CPLLCSDKUIX.uiBound("on", pHeatingVisibleFormat) + CPLLCSDKUIX.uiEndofLine(false) +
                          CPLLCSDKUIX.uiBeginOfLine(indent + 3) +
                          CPLLCSDKUIX.uiBound("range", pCoolingPropertyFormat) + CPLLCSDKUIX.uiBound("on", pCoolingVisibleFormat) + CPLLCSDKUIX.uiEndofLine(false) +
                          CPLLCSDKUIX.uiBeginOfLine(indent + 3) +
                          CPLLCSDKUIX.uiBound("range", pAutoPropertyFormat) + CPLLCSDKUIX.uiBound("on", pAutoVisibleFormat) + CPLLCSDKUIX.uiEndofLine(false) +
                          CPLLCSDKUIX.uiBeginOfLine(indent + 3) +
                          CPLLCSDKUIX.uiBound("value", pTemperatureFormat) + CPLLCSDKUIX.uiBound("staticlabel", pDeviceLabelSmallFormat) + CPLLCSDKUIX.uiBound("visible", pNoEquipmentLabelFormat) + CPLLCSDKUIX.uiEndofLine(false) +
                          CPLLCSDKUIX.uiBeginOfLine(indent + 3) +
                          CPLLCSDKUIX.uiBound("staticlabel", pLabelSmallFormat) + uiCommon() + CPLLCSDKUIX.uiEndofLine(true);

            return ui_json;
        }

        public void setMode(string mode, bool trigger = true)
        {
            // Null or empty modes are ignored. Any other mode is lowercased before matching, then
            // stored under the saved mode key after the switch.
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::setMode - <{mode}><{trigger}>");

            //FR: Bypass any mode assignation
            if (string.IsNullOrEmpty(mode))
            {
                return;
            }

            var singleSetpoint = getHVAC().useSingleSetPoint;
            setCurrentMode(mode.ToLower());

            // Each case sets the icon, the label and which setpoints are editable. Where a
            // setpoint applies, Value takes the auto setpoint under single-setpoint and the mode's
            // own setpoint otherwise.
            switch (getCurrentMode())
            {
                case "off":
                    setTypeIcon("FAU_Off");
                    setTypeLabel("Off");

                    pPropertyVisibleChange(false, false, false);
                    break;

                case "heat":
                    setTypeIcon("FAU_HeatingOn");
                    setTypeLabel("Heat");
                    Value = singleSetpoint ? getAutoSetpoint() : getHeatSetpoint();

                    pPropertyVisibleChange(true, false, false);
                    break;

                case "cool":
                    setTypeIcon("FAU_CoolingOn");
                    setTypeLabel("Cool");
                    Value = singleSetpoint ? getAutoSetpoint() : getCoolSetpoint();

                    pPropertyVisibleChange(false, true, false);
                    break;

                case "fan":
                    setTypeIcon("FAU_Fan");
                    setTypeLabel("Fan");

                    pPropertyVisibleChange(false, false, false);
                    break;

                case "auto":
                    setTypeIcon("FAU_AutoMode");
                    setTypeLabel("Auto");
                    Value = getAutoSetpoint();

                    pPropertyVisibleChange(false, false, true);
                    break;

                case "cool_reset":
                    // Keeps cool strictly above heat before showing both. With heat 72 and cool
                    // 71, cool becomes 73 and is pushed, saved and shown.
                    if (Convert.ToDouble(getHeatSetpoint()) >= Convert.ToDouble(getCoolSetpoint()))
                    {
                        //FR: Adjust the cool higher
                        setCoolSetpoint(convertConstValue(Convert.ToDouble(getHeatSetpoint()) + 1));

                        //FR: Push to the device
                        getHVAC().cool.value = Convert.ToDouble(getCoolSetpoint());
                        getScaledDevice()?.pushCool();

                        //FR: Update the physical values
                        convertSaveValue(SavedSettingCoolFormat, getCoolSetpoint(), getDevice().cool);

                        //FR: Update the local UI values
                        setProperty<T>(pCoolingPropertyFormat, getCoolSetpoint());
                    }
                    setTypeIcon("FAU_AutoMode");
                    setTypeLabel("Cool with Deadzone");

                    pPropertyVisibleChange(true, true, false);
                    break;

                case "heat_reset":
                    setTypeIcon("FAU_HeatingOn");
                    setTypeLabel("Heat with Deadzone");
                    Value = singleSetpoint ? getAutoSetpoint() : getHeatSetpoint();

                    pPropertyVisibleChange(true, false, false);
                    break;

                default:
                    setTypeIcon("FAU_AutoMode");
                    // An unknown mode shows its raw text, in its original casing, as the label.
                    setTypeLabel(mode);

                    pPropertyVisibleChange(false, false, false);
                    break;
            }

            //FR: Save at the system level
            storeSaved(SavedSettingModeFormat, getCurrentMode());

            //FR: Invoce changes
            if (trigger)
            {
                // Restores and polls pass trigger false, so only explicit mode changes notify
                // listeners.
                onModeChanged?.Invoke(getCurrentMode());
            }

            //FR: Trigger changes
            if (getCurrentMode() == "off")
            {
                // Triggers run on every call, including restores. pMemory limits them to one event
                // per on/off transition.
                triggerOff();
            }
            else
            {
                triggerOn();
            }
        }

        private void pPropertyVisibleChange(bool heat, bool cool, bool auto)
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::pPropertyVisibleChange - <{heat}><{cool}><{auto}>");

            var singleSetpoint = getHVAC().useSingleSetPoint;
            // With a single setpoint, only the auto setpoint is editable, and it is editable
            // whenever any setpoint is. Heat mode gives heat false, cool false, auto true. With
            // dual setpoints, heat mode gives only heat true.
            var autoChanging = (heat || cool || auto) && (auto || singleSetpoint);

            //FR: Update states
            setHeatChanging(heat && !singleSetpoint);
            setCoolChanging(cool && !singleSetpoint);
            setAutoChanging(autoChanging);

            //FR: Update the list of props
            using (getOwner().Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                setProperty<bool>(pHeatingVisibleFormat, heat && !singleSetpoint);
                setProperty<bool>(pCoolingVisibleFormat, cool && !singleSetpoint);
                setProperty<bool>(pAutoVisibleFormat, autoChanging);
            }
        }

        public override void initializeUI()
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::initializeUI <{getTypeValue()}>, <{Value}>");

            // Both label properties start out as the value-type string.
            setProperty<string>(pDeviceLabelSmallFormat, getTypeValue());

            // Set Values
            setProperty<string>(pNoEquipmentLabelFormat, getTypeValue());
            setProperty<T>(pTemperatureFormat, Value);

            setProperty<T>(pHeatingPropertyFormat, getHeatSetpoint());
            setProperty<T>(pCoolingPropertyFormat, getCoolSetpoint());
            setProperty<T>(pAutoPropertyFormat, getAutoSetpoint());

            // Marks the UI as initialized, so updateUI does not repeat these writes.
            setUIInitialized(true);
        }

        public override void updateDeviceValues()
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::updateDeviceValues - Auto setpoint");

            // Update the Device value
            currentTemp = convertConstValue(getHVAC().currentTemp);
            // These reads come from the wrapper, so the values are on the shown scale. Long T
            // rounds here through convertConstValue.
            setAutoSetpoint(convertConstValue(getHVAC().auto.value));
            setHeatSetpoint(convertConstValue(getHVAC().heat.value));
            setCoolSetpoint(convertConstValue(getHVAC().cool.value));

            // Refreshes Value, icon, label and editable setpoints for the device's mode without
            // firing onModeChanged.
            setMode(getHVAC().currentMode, false);

            // Runs after the setpoints and mode are refreshed, so the comparison uses the new
            // values.
            checkThreshold();
        }

        public void setCurrentTemp(T value)
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::setCurrentTemp - value: {value}");

            // Only stores the value. It reaches the UI on the next updateUI and is checked for
            // thresholds on the next checkThreshold.
            currentTemp = value;
        }

        public override void updateUI(bool visible = true, bool enabled = true)
        {
            onConsole?.Invoke($"{Id}/{getName()} CPLLCSDKExtensionUIThermostat::updateUI <{Value}>, <{visible}>");

            // Update the UI Init if needed
            if (!isUIInitialized())
            {
                initializeUI();
            }

            // Set Visible
            base.updateUI(visible, enabled);

            // Set Values
            setProperty<T>(pTemperatureFormat, getHVAC().hasCurrentTemp ? currentTemp : Value);
            setProperty<T>(pHeatingPropertyFormat, getHeatSetpoint());
            setProperty<T>(pCoolingPropertyFormat, getCoolSetpoint());
            setProperty<T>(pAutoPropertyFormat, getAutoSetpoint());

            var icon = getIcon();
            var label = getLabel();

            setProperty<string>(pLabelFormat, icon);
            setProperty<string>(pLabelSmallFormat, icon);
            // The small label is blanked with a single space when there is no temperature reading.
            setProperty<string>(pDeviceLabelSmallFormat, getHVAC().hasCurrentTemp ? label : " ");
            setProperty<string>(pDeviceLabelFormat, label);

            if (!isSDK())
            {
                // Outside the SDK path, the icon and label are also written to these fixed
                // property names.
                setProperty<string>("ssimpl.link-it.3130193D", icon);
                setProperty<string>("ssimpl.link-it.2C0EE823", label);
                setProperty<string>("ssimpl.link-it.1C4A0BD2", label);
            }
        }

        private void heatAction(T value)
        {
            // These three methods route set-action values through valueAction with the matching
            // flag, property, stored setpoint and handler.
            valueAction(getHeatChanging(), pHeatingPropertyFormat, getHeatSetpoint(), value, handleHeatSetpoint);
        }

        private void coolAction(T value)
        {
            valueAction(getCoolChanging(), pCoolingPropertyFormat, getCoolSetpoint(), value, handleCoolSetpoint);
        }

        private void autoAction(T value)
        {
            valueAction(getAutoChanging(), pAutoPropertyFormat, getAutoSetpoint(), value, handleAutoSetpoint);
        }
    }
}
