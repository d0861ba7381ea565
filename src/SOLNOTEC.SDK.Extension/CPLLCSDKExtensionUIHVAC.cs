/*
 * Builds an HVAC panel from the child controls the device supports: thermostat, humidity and floor
 * displays, four mode drop-downs, a repeat button, and slab switch and setpoint. Every lifecycle
 * call is forwarded to whichever children exist. Link wires their callbacks to handlers that send
 * device commands through HandleIfDevice. Temperatures go through a device view in the chosen
 * scale, either the original device or a CPLLCSDKHVACScaled wrapper. handleScale rebuilds that
 * view and the thermostat when the saved scale changes. One numbered event is raised per mode, and
 * onStateChanged reports icon and label.
 */
namespace SOLNOTEC.SDK.Extension
{
    using Crestron.DeviceDrivers.SDK.EntityModel;

    using SOLNOTEC.BaseClass;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class CPLLCSDKExtensionUIHVAC : CPLLCSDKExtensionUIBase
    {
        /// <summary>
        /// The thermostat uses id itself and the other controls use offsets id + 1 through id + 4.
        /// </summary>
        public const int totalIDs = 5;
        /// <summary>
        /// Receives (icon, label) from getIcon and getLabel after a user mode change and at the end
        /// of updateUI.
        /// </summary>
        public Action<string, string> onStateChanged;
        /// <summary>
        /// Raised by HandleIfDevice for each user-driven change, before the isDevice check.
        /// </summary>
        public Action onButtonPressed;
        private CPLLCHVACDevice _device;
        /// <summary>
        /// The device as passed in; _device holds either this same object or a scaled wrapper
        /// around it, and all reads and commands go through _device.
        /// </summary>
        private CPLLCHVACDevice _originalDevice;
        private CPLLCSDKExtensionUIPrompts _prompts;
        private IThermostat _thermostat;
        private CPLLCSDKExtensionUITextDisplay _humidity;
        private CPLLCSDKExtensionUIDropDown _mode;
        private CPLLCSDKExtensionUIDropDown _fan;
        private CPLLCSDKExtensionUIDropDown _swing;
        private CPLLCSDKExtensionUIDropDown _smart;
        private CPLLCSDKExtensionUIButton _sync;
        private CPLLCSDKExtensionUITextDisplay _floor;
        private CPLLCSDKExtensionUIToggleSwitch _slabOn;
        private CPLLCSDKExtensionUIRaiseLower<long> _slabL;
        private CPLLCSDKExtensionUIRaiseLower<double> _slabD;
        /// <summary>
        /// Last mode seen, so mode events fire only when the mode really changes.
        /// </summary>
        private string _prevMode;
        private int _thermostatID;
        /// <summary>
        /// The scale the current thermostat was built for; handleScale compares it with the wanted
        /// scale to decide whether to rebuild the thermostat.
        /// </summary>
        private bool _uiCentigrade;
        /// <summary>
        /// _linked and _propertiesEstablished let handleScale repeat linking and property setup on
        /// a rebuilt thermostat, but only if those steps had already run.
        /// </summary>
        private bool _linked;
        private bool _propertiesEstablished;

        /// <summary>Creates the controls the device supports; ids <paramref name="id"/> to id + totalIDs - 1.</summary>
        /// <param name="icons">The prompts also ask for the icons.</param>
        public CPLLCSDKExtensionUIHVAC(ICPLLCOwner owner, CPLLCHVACDevice device, CPLLCSDKDeviceSettings settings, int id, bool icons)
        {
            this.setOwner(owner);
            this.setSettings(settings);
            this.setCoverType(settings.coverType);
            this.setType("HVAC");
            this.setId(id);
            this.Prefix = "HVAC";
            this.setOriginalDevice(device);
            // The device view must be set before the controls below, because initializeThermostat,
            // canSync and the slab type choice read getDevice() rather than the original.
            this.setDevice(this.getDeviceScale(settings.isCelsius(device.isCentigrade)));
            this.setThermostatID(id);
            this.setPrompts(new CPLLCSDKExtensionUIPrompts(owner, device, settings, id, icons));
            // Feature checks use the constructor's device argument, while the thermostat type,
            // sync and slab type follow the scaled view.
            if (device.hasThermostat) this.initializeThermostat();
            if (device.hasHumidity) this.setHumidity(new CPLLCSDKExtensionUITextDisplay(owner, "Humidity", id + 1));
            if (device.hasModes) this.setMode(new CPLLCSDKExtensionUIDropDown(owner, "Mode", id + 1, "Mode"));
            if (device.hasFan) this.setFan(new CPLLCSDKExtensionUIDropDown(owner, "Fan", id + 2, "Fan"));
            if (device.hasSwing) this.setSwing(new CPLLCSDKExtensionUIDropDown(owner, "Swing", id + 3, "Swing"));
            if (device.hasSmart) this.setSmart(new CPLLCSDKExtensionUIDropDown(owner, "Smart", id + 4, "Smart"));
            if (this.canSync()) this.setSync(new CPLLCSDKExtensionUIButton(owner, "Sync", id + 3, new CPLLCSDKUIXButton { icon = "refresh", text = "Repeat", hasAction = true, active = true }));
            // With no floor feature, the floor display and slab controls stay null, and every
            // later call skips them through null checks.
            if (!device.hasSlab && !device.hasFloorTemp && !device.hasSlabSwitch) return;
            this.setFloor(new CPLLCSDKExtensionUITextDisplay(owner, "Floor", id + 2));
            if (device.hasSlabSwitch) this.setSlabOn(new CPLLCSDKExtensionUIToggleSwitch(owner, "Slab", id + 4, "On", "Off"));
            // The slab setpoint uses double values when the device view is Celsius and whole
            // numbers otherwise, following getDevice().isCentigrade rather than the raw device.
            if (device.hasSlab && this.getDevice().isCentigrade) this.setSlabD(this.getRaiseLower<double>(id + 4));
            else if (device.hasSlab) this.setSlabL(this.getRaiseLower<long>(id + 4));
        }

        private bool canSync() => this.getDevice().hasSync;

        private CPLLCHVACDevice getDevice() => this._device;

        private void setDevice(CPLLCHVACDevice b) => this._device = b;

        private CPLLCHVACDevice getOriginalDevice() => this._originalDevice;

        private void setOriginalDevice(CPLLCHVACDevice b) => this._originalDevice = b;

        private CPLLCSDKExtensionUIPrompts getPrompts() => this._prompts;

        private void setPrompts(CPLLCSDKExtensionUIPrompts b) => this._prompts = b;

        private IThermostat getThermostat() => this._thermostat;

        private void setThermostat(IThermostat b) => this._thermostat = b;

        private CPLLCSDKExtensionUITextDisplay getHumidity() => this._humidity;

        private void setHumidity(CPLLCSDKExtensionUITextDisplay b) => this._humidity = b;

        private CPLLCSDKExtensionUIDropDown getMode() => this._mode;

        private void setMode(CPLLCSDKExtensionUIDropDown b) => this._mode = b;

        private CPLLCSDKExtensionUIDropDown getFan() => this._fan;

        private void setFan(CPLLCSDKExtensionUIDropDown b) => this._fan = b;

        private CPLLCSDKExtensionUIDropDown getSwing() => this._swing;

        private void setSwing(CPLLCSDKExtensionUIDropDown b) => this._swing = b;

        private CPLLCSDKExtensionUIDropDown getSmart() => this._smart;

        private void setSmart(CPLLCSDKExtensionUIDropDown b) => this._smart = b;

        private CPLLCSDKExtensionUIButton getSync() => this._sync;

        private void setSync(CPLLCSDKExtensionUIButton b) => this._sync = b;

        private CPLLCSDKExtensionUITextDisplay getFloor() => this._floor;

        private void setFloor(CPLLCSDKExtensionUITextDisplay b) => this._floor = b;

        private CPLLCSDKExtensionUIToggleSwitch getSlabOn() => this._slabOn;

        private void setSlabOn(CPLLCSDKExtensionUIToggleSwitch b) => this._slabOn = b;

        private CPLLCSDKExtensionUIRaiseLower<long> getSlabL() => this._slabL;

        private void setSlabL(CPLLCSDKExtensionUIRaiseLower<long> b) => this._slabL = b;

        private CPLLCSDKExtensionUIRaiseLower<double> getSlabD() => this._slabD;

        private void setSlabD(CPLLCSDKExtensionUIRaiseLower<double> b) => this._slabD = b;

        private string getPrevMode() => this._prevMode;

        private void setPrevMode(string b) => this._prevMode = b;

        private int getThermostatID() => this._thermostatID;

        private void setThermostatID(int b) => this._thermostatID = b;

        private bool getUICentigrade() => this._uiCentigrade;

        private void setUICentigrade(bool b) => this._uiCentigrade = b;

        private bool getLinked() => this._linked;

        private void setLinked(bool b) => this._linked = b;

        private bool getPropertiesEstablished() => this._propertiesEstablished;

        private void setPropertiesEstablished(bool b) => this._propertiesEstablished = b;

        /// <summary>
        /// Uses the thermostat's label when there is one, otherwise floorLabel; getFB returns the
        /// same text.
        /// </summary>
        public string getLabel() => this.getThermostat()?.getLabel() ?? this.floorLabel;

        public string getFB() => this.getLabel();

        public string getIcon() => this.getThermostat()?.getIcon() ?? this.floorIcon;

        /// <summary>
        /// Slab controls don't save their values (hasSave false); handleSlabChanges pushes their
        /// values from the device instead.
        /// </summary>
        private CPLLCSDKExtensionUIRaiseLower<T> getRaiseLower<T>(int id) => new CPLLCSDKExtensionUIRaiseLower<T>(this.getOwner(), "Slab", id, null, "Slab Setpoint") { Label = "Slab", SequenceName = "repeat_slab", hasSave = false };

        public override void Dispose()
        {
            onConsole?.Invoke(this.Id + " канvas:" + this.getType() + " Disposing");
            // Disposes each child that was created; the null-conditionals skip controls the device
            // didn't need.
            this.getPrompts()?.Dispose();
            this.getThermostat()?.Dispose();
            this.getHumidity()?.Dispose();
            this.getMode()?.Dispose();
            this.getFan()?.Dispose();
            this.getSwing()?.Dispose();
            this.getSmart()?.Dispose();
            this.getSync()?.Dispose();
            this.getFloor()?.Dispose();
            this.getSlabOn()?.Dispose();
            this.getSlabL()?.Dispose();
            this.getSlabD()?.Dispose();
        }

        public override void Link(bool isTesting = false)
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Hardware is Testing: {isTesting}");
            // Base linking runs first. Then each existing child gets the shared logger, the
            // exception handler and its value callback. _linked is set before linkThermostat so
            // that a later handleScale relinks a rebuilt thermostat.
            base.Link(isTesting);
            this.getPrompts().onConsole = this.consoleLogger;
            this.getPrompts().onException = this.onException;
            this.setLinked(true);
            this.linkThermostat();
            if (this.getHumidity() != null)
            {
                this.getHumidity().onConsole = this.consoleLogger;
                this.getHumidity().onException = this.onException;
            }
            this.linkDropDown(this.getMode(), this.handleModes);
            this.linkDropDown(this.getFan(), this.handleFanModes);
            this.linkDropDown(this.getSwing(), this.handleSwingModes);
            this.linkDropDown(this.getSmart(), this.handleSmartModes);
            if (this.getSync() != null)
            {
                this.getSync().onConsole = this.consoleLogger;
                this.getSync().onException = this.onException;
                this.getSync().onButtonPressed = this.toggleSync;
            }
            this.linkFloor();
        }

        private void linkFloor()
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Link floor. Floor.hasUi: {this.getFloor() != null}");
            if (this.getFloor() == null)
            {
                return;
            }
            this.getFloor().onConsole = this.consoleLogger;
            this.getFloor().onException = this.onException;
            if (this.getSlabOn() != null)
            {
                this.getSlabOn().onConsole = this.consoleLogger;
                this.getSlabOn().onException = this.onException;
                this.getSlabOn().onValueChanged = this.handleSlabSwitchChange;
            }
            if (this.getSlabL() != null)
            {
                this.getSlabL().onConsole = this.consoleLogger;
                this.getSlabL().onException = this.onException;
                this.getSlabL().onValueChanged = this.handleSlabChangeL;
            }
            if (this.getSlabD() != null)
            {
                this.getSlabD().onConsole = this.consoleLogger;
                this.getSlabD().onException = this.onException;
                this.getSlabD().onValueChanged = this.handleSlabChangeD;
            }
        }

        private void linkThermostat()
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Link thermostat, thermostat hasUI: {this.getThermostat() != null}");
            // Only a scaled wrapper gets the logger here; the original device is left as it is.
            CPLLCSDKHVACScaled scaled = this.getDevice() as CPLLCSDKHVACScaled;
            if (scaled != null)
            {
                scaled.onConsole = this.consoleLogger;
            }
            if (this.getThermostat() == null)
            {
                return;
            }
            this.getThermostat().onConsole = this.consoleLogger;
            this.getThermostat().onException = this.onException;
            // Setpoint edits in the thermostat go through HandleSync to the matching device
            // setter.
            this.getThermostat().onHeatSetpointChanged = this.handleHeatInputChange;
            this.getThermostat().onCoolSetpointChanged = this.handleCoolInputChange;
            this.getThermostat().onAutoSetpointChanged = this.handleAutoInputChange;
        }

        /// <summary>
        /// Null drop-downs, for unsupported features, are skipped, so Link can call this for all
        /// four.
        /// </summary>
        private void linkDropDown(CPLLCSDKExtensionUIDropDown dropdown, Action<string> handler)
        {
            if (dropdown == null)
            {
                return;
            }
            dropdown.onConsole = this.consoleLogger;
            dropdown.onException = this.onException;
            dropdown.onValueChanged = handler;
        }

        /// <summary>
        /// Returns the original device when the requested scale matches it; otherwise wraps it in a
        /// new CPLLCSDKHVACScaled. For example, a Fahrenheit device with settings asking for
        /// Celsius gets a wrapper built with isScaleCentigrade true. Each call with mismatched
        /// scales creates a new wrapper, so callers store the result in _device.
        /// </summary>
        private CPLLCHVACDevice getDeviceScale(bool isScaleCentigrade)
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Getting device scale {isScaleCentigrade}. this.Device.Centigrade: {this.getOriginalDevice().isCentigrade}");
            if (isScaleCentigrade == this.getOriginalDevice().isCentigrade)
            {
                return this.getOriginalDevice();
            }
            return new CPLLCSDKHVACScaled(this.getOwner(), this.getOriginalDevice(), isScaleCentigrade)
            {
                onConsole = this.consoleLogger
            };
        }

        private void initializeThermostat()
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Initialize thermostat, Device isCentigrade: {this.getDevice().isCentigrade}");
            // The thermostat's number type follows the current device view, double for Celsius and
            // long otherwise, and the choice is remembered in _uiCentigrade.
            this.setUICentigrade(this.getDevice().isCentigrade);
            if (this.getUICentigrade())
            {
                this.setThermostat(new CPLLCSDKExtensionUIThermostat<double>(this.getOwner(), this.getDevice(), this.getSettings(), this.getThermostatID()));
                return;
            }
            this.setThermostat(new CPLLCSDKExtensionUIThermostat<long>(this.getOwner(), this.getDevice(), this.getSettings(), this.getThermostatID()));
        }

        /// <summary>
        /// Runs from retrieveAttributes after tempScale may have been reloaded. First the device
        /// view is replaced if the wanted scale differs from it. Then, only if the thermostat was
        /// built for the other scale, it is removed, disposed and recreated. The new one is
        /// relinked or given properties only if those steps had already run. For example, a long
        /// (Fahrenheit) thermostat with the saved scale now Celsius is replaced by a double one.
        /// </summary>
        private void handleScale()
        {
            bool isDeviceCelsius = this.getSettings().isCelsius(this.getOriginalDevice().isCentigrade);
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} tempScale: {this.getSettings().tempScale}, isDeviceCelsius: {isDeviceCelsius}, uiScale: {this.getUICentigrade()}, device scale: {this.getDevice().isCentigrade}");
            if (isDeviceCelsius != this.getDevice().isCentigrade)
            {
                this.setDevice(this.getDeviceScale(isDeviceCelsius));
            }
            if ((isDeviceCelsius == this.getUICentigrade()) || (this.getThermostat() == null))
            {
                return;
            }
            this.getThermostat().removeProperties();
            this.getThermostat().Dispose();
            this.initializeThermostat();
            if (this.getLinked())
            {
                this.linkThermostat();
            }
            if (this.getPropertiesEstablished())
            {
                this.getThermostat().establishProperties(this.getDevice().heat, this.getDevice().cool);
            }
        }

        /// <summary>
        /// Only a scaled wrapper is refreshed; with the original device this step only logs.
        /// </summary>
        private void queryComponents()
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} isDevice is: {this.getDevice() is CPLLCSDKHVACScaled}");
            (this.getDevice() as CPLLCSDKHVACScaled)?.refresh();
        }

        /// <summary>
        /// Reads the thermostat's current value in the UI's number type and widens it to double,
        /// then passes it to the given device setter through HandleIfDevice. For example, a long
        /// thermostat reading 72 calls the setter with 72.0. It is only reached from thermostat
        /// callbacks, so a thermostat exists.
        /// </summary>
        private void HandleSync(Action<double> method)
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Handling sync, baseDevice isDevice: {this.getSettings().isDevice}");
            double val = this.getUICentigrade() ? this.getThermostat().getDouble() : this.getThermostat().getLong();
            this.HandleIfDevice(() => method(val));
        }

        /// <summary>
        /// The thermostat's mode and UI are updated before the command is sent, and the mode event
        /// and state callback follow. An exception at any step goes to onException instead of back
        /// to the drop-down.
        /// </summary>
        private void handleModes(string mode)
        {
            try
            {
                onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Handle Modes method, mode: {mode}, baseDevice isDevice? {this.getSettings().isDevice}");
                this.getThermostat()?.setMode(mode, false);
                this.getThermostat()?.updateUI(true, true);
                this.HandleIfDevice(() => this.getDevice().sendModeCommand(mode));
                this.handleInternalModeChange(mode);
                this.onStateChanged?.Invoke(this.getIcon(), this.getLabel());
            }
            catch (Exception ex)
            {
                this.onException?.Invoke($"{this.Id} канvas:{this.getType()} Failed setting mode {mode} with exception", ex);
            }
        }

        /// <summary>
        /// onButtonPressed fires first, so it is raised even when settings.isDevice is false and
        /// the action is skipped.
        /// </summary>
        private void HandleIfDevice(Action doIt)
        {
            this.onButtonPressed?.Invoke();
            if (this.getSettings().isDevice)
            {
                doIt();
            }
        }

        public override void establishAttributes()
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Establish Attributes. Has UI: {this.getSettings().hasUi}, resolve prompts: {this.getSettings().promptTempScale}");
            // When the temperature scale is prompted, its configuration entry is added before the
            // children set up their attributes.
            if (this.getSettings().promptTempScale)
            {
                this.getOwner().Configuration.addTempScale(false, null);
            }
            this.getThermostat()?.establishAttributes();
            this.getMode()?.establishAttributes();
            this.getFan()?.establishAttributes();
            this.getSwing()?.establishAttributes();
            this.getSmart()?.establishAttributes();
            this.getSync()?.establishAttributes();
            this.getSlabOn()?.establishAttributes();
            this.getSlabL()?.establishAttributes();
            this.getSlabD()?.establishAttributes();
        }

        public override void retrieveAttributes()
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} can be synced: {this.canSync()} resolve prompt: {this.getSettings().promptTempScale}");
            if (this.getSettings().promptTempScale)
            {
                // The saved scale choice is read from "supported_temps" before handleScale, so the
                // device view and thermostat match it before the children read their values.
                this.getSettings().tempScale = this.getOwner().Configuration.getString("supported_temps");
            }
            this.handleScale();
            // The refresh runs after handleScale so it reaches the possibly new wrapper.
            this.queryComponents();
            this.getThermostat()?.retrieveAttributes();
            this.getMode()?.retrieveAttributes(this.getDevice().currentMode);
            // _prevMode is seeded from the device here, so a later update with the same mode
            // raises no mode event.
            this.setPrevMode(this.getDevice().currentMode);
            this.getFan()?.retrieveAttributes(this.getDevice().currentFanMode);
            this.getSwing()?.retrieveAttributes(this.getDevice().currentSwing);
            this.getSmart()?.retrieveAttributes(this.getDevice().currentSmart);
            this.getSync()?.retrieveAttributes();
            this.getSlabOn()?.retrieveAttributes();
            this.getSlabL()?.retrieveAttributes();
            this.getSlabD()?.retrieveAttributes();
        }

        public override void establishProperties()
        {
            onConsole?.Invoke(this.Id + " канvas:" + this.getType() + " Establish Properties");
            this.queryComponents();
            // Set before the thermostat's properties so a later handleScale knows to set them up
            // again on a rebuilt thermostat.
            this.setPropertiesEstablished(true);
            this.getThermostat()?.establishProperties(this.getDevice().heat, this.getDevice().cool);
            this.getHumidity()?.establishProperties();
            this.getMode()?.setAvailable(this.getDevice().modes.Keys.ToList());
            this.getMode()?.establishProperties();
            this.getFan()?.setAvailable(this.getDevice().fanModes.Keys.ToList());
            this.getFan()?.establishProperties();
            this.getSwing()?.setAvailable(this.getDevice().swingModes.Keys.ToList());
            this.getSwing()?.establishProperties();
            this.getSmart()?.setAvailable(this.getDevice().smartModes.Keys.ToList());
            this.getSmart()?.establishProperties();
            this.getSync()?.establishProperties();
            this.getFloor()?.establishProperties();
            this.getSlabOn()?.establishProperties();
            SOLNOTECRange slab = this.getDevice().slab;
            // The long slab control truncates its bounds toward zero and uses a step of at least
            // 1. For example, min 15.5, max 30.5 and step 0.5 become 15, 30 and 1.
            this.getSlabL()?.setRange((long)slab.min, (long)slab.max, Math.Max((long)slab.step, 1L));
            this.getSlabL()?.establishProperties();
            // The double slab step falls back to 0.5 when the device reports a step of zero or
            // less.
            this.getSlabD()?.setRange(slab.min, slab.max, (slab.step > 0.0) ? slab.step : 0.5);
            this.getSlabD()?.establishProperties();
        }

        /// <summary>
        /// Updates the mode drop-down's choices from the device's current mode keys.
        /// </summary>
        public void updateModes()
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Update modes");
            this.getMode()?.updateAvailable(this.getDevice().modes.Keys.ToList());
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Establishing actions hasFeedBackActions: {this.canSync()}");
            this.getThermostat()?.establishActions();
            this.getMode()?.establishActions();
            this.getFan()?.establishActions();
            this.getSwing()?.establishActions();
            this.getSmart()?.establishActions();
            this.getSync()?.establishActions();
            this.getSlabOn()?.establishActions();
            this.getSlabL()?.establishActions();
            this.getSlabD()?.establishActions();
        }

        public override void establishEvents()
        {
            onConsole?.Invoke(this.Id + " канvas:" + this.getType() + " Establish Events");
            this.getThermostat()?.establishEvents();
            this.getMode()?.establishEvents();
            this.getFan()?.establishEvents();
            this.getSwing()?.establishEvents();
            this.getSmart()?.establishEvents();
            this.getSync()?.establishEvents();
            this.getSlabOn()?.establishEvents();
            this.getSlabL()?.establishEvents();
            this.getSlabD()?.establishEvents();
            this.initializeModeEvents();
            this.setEventsEstablished(true);
        }

        /// <summary>
        /// Event names use the mode's position in device.modes; for example, Id 7 and the third
        /// mode give "7 - HVAC Mode - 2".
        /// </summary>
        private string modeEventName(int index) => $"{this.Id} - HVAC Mode - {index}";

        /// <summary>
        /// Adds one event per mode, in the key order of device.modes; handleInternalModeChange
        /// looks up the same order when raising them.
        /// </summary>
        private void initializeModeEvents()
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Initialize Mode events. Modes.Count: {this.getDevice().modes.Count}");
            List<string> list = this.getDevice().modes.Keys.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                this.addEvent(this.modeEventName(i), "HVAC Mode - " + list[i]);
            }
        }

        private void handleInternalModeChange(string value)
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Internal mode change {value} | prev {this.getPrevMode()}");
            // An empty or unchanged mode raises nothing, so repeated updates with the same mode
            // don't repeat the event.
            if (string.IsNullOrEmpty(value) || (value == this.getPrevMode()))
            {
                return;
            }
            this.setPrevMode(value);
            // A mode missing from the current list raises no event but is still kept as the
            // previous mode.
            int index = this.getDevice().modes.Keys.ToList().IndexOf(value);
            if (index >= 0)
            {
                this.raiseEvent(this.modeEventName(index));
            }
        }

        /// <summary>
        /// The default layout includes the repeat button; the two-argument overload can leave it
        /// out so createSyncUI can place it separately.
        /// </summary>
        public override string createUI(int indent = 15)
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Create ui {indent}");
            return this.createUI(indent, true);
        }

        public string createUI(int indent, bool includeSync)
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Create ui indent: {indent}, includeSync: {includeSync}");
            // Missing children add nothing, because string concatenation treats null as empty. The
            // order is thermostat, floor, slab switch, slab setpoint, humidity, drop-downs, then
            // sync.
            return this.getThermostat()?.createUI(indent) + this.getFloor()?.createUI(indent) + this.getSlabOn()?.createUI(indent) + this.getSlabL()?.createUI(indent) + this.getSlabD()?.createUI(indent) + this.getHumidity()?.createUI(indent) + this.createDropDownsUI(indent) + (includeSync ? this.createSyncUI(indent) : string.Empty);
        }

        public string createSyncUI(int indent)
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} createSyncUI indent: {indent}");
            return (this.getSync() == null) ? string.Empty : this.createButtonGroup(new CPLLCSDKExtensionUIBase[] { this.getSync() }, indent);
        }

        private string createDropDownsUI(int indent)
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Create DropDowns UI indent: {indent}");
            // Drop-downs are grouped in pairs in the order mode, fan, swing, smart, skipping
            // missing ones; for example, mode, fan and smart give the groups [mode, fan] and
            // [smart].
            List<CPLLCSDKExtensionUIBase> list = Enumerable.Where<CPLLCSDKExtensionUIBase>(new CPLLCSDKExtensionUIBase[4]
            {
            this.getMode(),
            this.getFan(),
            this.getSwing(),
            this.getSmart()
            }, (CPLLCSDKExtensionUIBase v) => v != null).ToList();
            string str = string.Empty;
            for (int i = 0; i < list.Count; i += 2)
            {
                str += this.createButtonGroup(list.Skip(i).Take(2), indent);
            }
            return str;
        }

        private string createButtonGroup(IEnumerable<CPLLCSDKExtensionUIBase> uiObjs, int indent)
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Create button group indent: {indent}");
            List<CPLLCSDKExtensionUIBase> list = uiObjs.ToList();
            // An empty group produces no markup rather than an empty begin and end pair.
            if (list.Count == 0)
            {
                return string.Empty;
            }
            return CPLLCSDKUIX.uiButtonGroupBegin(indent) + string.Concat(list.Select(v => v.createUI(indent))) + CPLLCSDKUIX.uiButtonGroupEnd(indent);
        }

        /// <summary>
        /// Queries the wrapper first so the humidity and floor text start from fresh values.
        /// handleSlabChanges then pushes the slab state. The initialized flag stops updateUI from
        /// running this again.
        /// </summary>
        public override void initializeUI()
        {
            onConsole?.Invoke(this.Id + " канvas:" + this.getType() + " Initializing Device UI");
            this.queryComponents();
            this.getThermostat()?.initializeUI();
            this.getHumidity()?.setText("UI - Humidity", this.createHumidityFeedback(), string.Empty, string.Empty);
            this.getMode()?.initializeUI();
            this.getFan()?.initializeUI();
            this.getSwing()?.initializeUI();
            this.getSmart()?.initializeUI();
            this.getSync()?.setButton("UI - Repeat", "Repeat");
            this.getFloor()?.setText("No floor temp available", this.getSlabFeedbackUI(), string.Empty, string.Empty);
            this.getSlabOn()?.initializeUI();
            this.getSlabL()?.initializeUI();
            this.getSlabD()?.initializeUI();
            this.handleSlabChanges();
            this.setUIInitialized(true);
        }

        public override void updateDeviceValues()
        {
            onConsole?.Invoke(this.Id + " канvas:" + this.getType() + " Update device values");
            this.queryComponents();
            this.getThermostat()?.updateDeviceValues();
            this.getHumidity()?.setLine(1, this.createHumidityFeedback());
            this.getMode()?.setValue(this.getDevice().currentMode);
            // Mode changes reported by the device raise the same mode events as user changes.
            this.handleInternalModeChange(this.getDevice().currentMode);
            this.getFan()?.setValue(this.getDevice().currentFanMode);
            this.getSwing()?.setValue(this.getDevice().currentSwing);
            this.getSmart()?.setValue(this.getDevice().currentSmart);
            this.getFloor()?.setLine(1, this.getSlabFeedbackUI());
            this.handleSlabChanges();
        }

        public override void updateUI(bool visible = true, bool enabled = true)
        {
            onConsole?.Invoke(this.Id + " канvas:" + this.getType() + " Updating UI");
            if (!this.getUIInitialized())
            {
                this.initializeUI();
            }
            // Child updates are grouped in one batched update of the owner's property change
            // tracker, which the using block closes.
            using (((BaseDriverEntity)this.getOwner().Base).PropertyChangeTracker.StartBatchedUpdate(false))
            {
                this.getThermostat()?.updateUI();
                this.getMode()?.updateUI();
                this.getFan()?.updateUI();
                this.getSwing()?.updateUI();
                this.getSmart()?.updateUI();
                this.getSync()?.updateUI();
                this.getSlabOn()?.updateUI();
                this.getSlabL()?.updateUI();
                this.getSlabD()?.updateUI();
            }
            // The state callback fires after the batch has closed.
            this.onStateChanged?.Invoke(this.getIcon(), this.getLabel());
        }

        /// <summary>
        /// Skipped when there is no floor display; the constructor only creates slab controls after
        /// the floor display, so none exist then either.
        /// </summary>
        private void handleSlabChanges()
        {
            if (this.getFloor() == null)
            {
                return;
            }
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Handle slab changes: slabOn {this.getDevice().slabOn}, slab value {this.getDevice().slab.value}, floorTemp {this.getDevice().floorTemp}");
            this.getSlabOn()?.setValue(this.getDevice().slabOn);
            // The long control gets the slab value rounded to the nearest whole number; for
            // example, 21.6 becomes 22.
            this.getSlabL()?.setValue((long)Math.Round(this.getDevice().slab.value));
            this.getSlabD()?.setValue(this.getDevice().slab.value);
        }

        /// <summary>
        /// Empty when the device has no floor temperature. Fahrenheit values are rounded to whole
        /// degrees and Celsius values are shown unrounded: 71.6 gives "Temp: 72 F" and 22.35 gives
        /// "Temp: 22.35 C".
        /// </summary>
        private string getSlabFeedbackUI()
        {
            if (!this.getDevice().hasFloorTemp)
            {
                return string.Empty;
            }
            if (!this.getDevice().isCentigrade)
            {
                return $"Temp: {Math.Round(this.getDevice().floorTemp)} F";
            }
            return $"Temp: {this.getDevice().floorTemp} C";
        }

        /// <summary>
        /// Used by getLabel when there is no thermostat. No floor display gives empty text, a
        /// switched-off slab gives "Off", and no floor temperature gives a fixed notice. Otherwise
        /// it gives "On - " plus the temperature text.
        /// </summary>
        private string floorLabel
        {
            get
            {
                if (this.getFloor() == null)
                {
                    return string.Empty;
                }
                if (this.getDevice().hasSlabSwitch && !this.getDevice().slabOn)
                {
                    return "Off";
                }
                if (!this.getDevice().hasFloorTemp)
                {
                    return "No floor temp available";
                }
                return "On - " + this.getSlabFeedbackUI();
            }
        }

        /// <summary>
        /// Reflects only the slab switch: "OFF" when it is switched off, otherwise "ON", including
        /// devices without a switch.
        /// </summary>
        private string floorIcon
        {
            get
            {
                if (this.getFloor() == null)
                {
                    return string.Empty;
                }
                if (this.getDevice().hasSlabSwitch && !this.getDevice().slabOn)
                {
                    return "OFF";
                }
                return "ON";
            }
        }

        private string createHumidityFeedback()
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Creating humidity feedback. Device humidity: {this.getDevice().humidity}");
            // Humidity is rounded to a whole percent; for example, 45.6 shows as "Humidity: 46%".
            return $"Humidity: {Math.Round(this.getDevice().humidity)}%";
        }

        private void handleFanModes(string mode)
        {
            this.HandleIfDevice(() => this.getDevice().sendFanCommand(mode));
        }

        private void handleSwingModes(string mode)
        {
            this.HandleIfDevice(() => this.getDevice().sendSwingCommand(mode));
        }

        private void handleSmartModes(string mode)
        {
            this.HandleIfDevice(() => this.getDevice().sendSmartCommand(mode));
        }

        private void toggleSync()
        {
            // The sync method is taken from the device view current at the time of the press.
            this.HandleIfDevice(this.getDevice().sync);
        }

        private void handleSlabSwitchChange(bool value)
        {
            this.HandleIfDevice(() => this.getDevice().setSlabOn(value));
        }

        private void handleSlabChangeL(long value)
        {
            this.HandleIfDevice(() => this.getDevice().setSlabTemp((double)value));
        }

        private void handleSlabChangeD(double value)
        {
            this.HandleIfDevice(() => this.getDevice().setSlabTemp(value));
        }

        private void handleHeatInputChange()
        {
            // Binds the setter of the current device view; HandleSync then supplies the
            // thermostat's value.
            this.HandleSync(this.getDevice().setHeatTemp);
        }

        private void handleCoolInputChange()
        {
            this.HandleSync(this.getDevice().setCoolTemp);
        }

        private void handleAutoInputChange()
        {
            this.HandleSync(this.getDevice().setAutoTemp);
        }
    }
}
