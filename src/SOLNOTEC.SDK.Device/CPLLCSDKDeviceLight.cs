using System;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.Support;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// This class represents the Link-iT lights.  It includes the Crestron critical interface properties, methods and events to sync with the Entity.
    /// </summary>
    public partial class CPLLCSDKDeviceLight : ICPLLCDevice
    {
        #region Public Variables

        #region Events

        /// <summary>
        /// Callback for the intensity changed event.
        /// This event allows the ICPLLCOwner containing device to implement the change in its own representation.
        /// For example, in the device driver this would allow IntensityFeedback event to be raised
        /// appropriately to indicate the intensity value has changed.
        /// </summary>
        public Action<double> onIntensityChanged;

        /// <summary>
        /// A property to allow setting of the variant.
        /// </summary>
        public LightTypeVariant Variant { get; set; }

        /// <summary>
        /// A call back when generating a console message.
        /// </summary>
        public Action<string> onConsole { get { return (owner()?.isTesting ?? true) ? _onConsole : null; } set { _onConsole = value; } }
        private Action<string> _onConsole;

        /// <summary>
        /// A an exception was generated.
        /// </summary>
        public Action<string, Exception> onException;

        /// <summary>
        /// The on/off state of the light was changed.
        /// </summary>
        public Action<bool> onStateChanged;

        #endregion

        #endregion

        #region Internal Variables

        /// <summary>
        /// The Crestron implementation of the device object
        /// </summary>
        internal SOLNOTECLightDevice device()
        {
            return _device;
        }
        internal void setDevice(SOLNOTECLightDevice b)
        {
            _device = b;
        }
        private SOLNOTECLightDevice _device;

        /// <summary>
        ///  The Crestron owner object
        /// </summary>
        internal ICPLLCOwner owner()
        {
            return _owner;
        }
        internal void setOwner(ICPLLCOwner b)
        {
            _owner = b;
        }
        private ICPLLCOwner _owner;

        /// <summary>
        /// The Transistion Dictionary
        /// </summary>
        private readonly Dictionary<string, SOLNOTECTimer> _transitions = new Dictionary<string, SOLNOTECTimer>();

        /// <summary>
        /// The timer used for ramping when the device has no native ramping
        /// </summary>
        private SOLNOTECTimer rampTimer()
        {
            return _rampTimer;
        }
        private void setRampTimer(SOLNOTECTimer b)
        {
            _rampTimer = b;
        }
        private SOLNOTECTimer _rampTimer;

        /// <summary>
        /// The last reported intensity
        /// </summary>
        private double _lastIntensity;

        /// <summary>
        /// The supported CCT Range
        /// </summary>
        private DriverEntityValueRange _cctRange;

        /// <summary>
        /// The last reported temperature
        /// </summary>
        private long _lastTemperature;

        /// <summary>
        /// The List ID of the CCT Range
        /// </summary>
        private string _cctRangeName;

        /// <summary>
        /// The temperature property
        /// </summary>
        private string _temperaturePropertyName;

        /// <summary>
        /// The set temperature action
        /// </summary>
        private string _temperatureActionName;

        /// <summary>
        /// The raise temperature action
        /// </summary>
        private string _temperatureUpActionName;

        /// <summary>
        /// The lower temperature action
        /// </summary>
        private string _temperatureDownActionName;

        /// <summary>
        /// The temperature transition property
        /// </summary>
        private string _temperatureTransitionName;

        /// <summary>
        /// The temperature parameter of the HSV action
        /// </summary>
        private string _temperatureParameterName;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for the class, when provided with the device interface, and its owner interface.
        /// </summary>
        /// <param name="owner">Owner Interface</param>
        /// <param name="device">Device Interface</param>
        public CPLLCSDKDeviceLight(ICPLLCOwner owner, SOLNOTECLightDevice device)
        {
            // Save the device's information.
            this.setOwner(owner);
            this.setDevice(device);

            // Standard disable of web page.
            if (owner.Settings != null)
                owner.Settings.hasUi = false;

        }


        #endregion

        #region ICPLLCDevice - Methods

        /// <summary>
        /// This method performs all of the necessary calls to instantiate the device interface representation in the driver.  
        /// </summary>
        /// <remarks>
        /// This method needs to call functions in other interfaces of InitialParametersClass class to establish the properties, methods, and events for the device.
        /// </remarks>
        public void Link()
        {
            onConsole?.Invoke($"{LightStrings.LogPrefix()}LIGHT[{this.device().Name}] isDimmable:{this.device().isDimmable} isColor:{this.device().isColor} isCCT:{this.device().isCCT}");
            try
            {
                // Place required code here to instantiate the properties of a device
                // One of the initial items is the license state of the device
                owner().Properties[LightStrings.LicensedProperty()] = new SOLNOTECProperty<bool>(owner(), LightStrings.LicensedProperty(), null, null, null, null, false, true, false, null, null);

                // Next is is_available
                owner().Properties[LightStrings.AvailableProperty()] = new SOLNOTECProperty<bool>(owner(), LightStrings.AvailableProperty(), null, null, null, null, false, true, false, null, null)
                {
                    Value = true,
                };

                //Next is to set the driver entity model based upon Variant

                owner().Properties[LightStrings.VariantProperty()] = new SOLNOTECProperty<LightTypeVariant>(owner(), LightStrings.VariantProperty(), null, null, null, null, false, true, false, null, null)
                {
                    Value = Variant,
                };

                // Next are the device supported properties based on the devices abilities
                establishIsOn();

                // add the dimmable project for tunable and dimming devices
                if (this.device().isDimmable)
                    dimmableActionEstablish();

                if (this.device().isCCT)
                {
                    // setup color temperature
                    establishTemperature();
                }

                if (this.device().isColor)
                {
                    setColorActionEstablish();
                }

                if (this.device().isCCT || this.device().isColor)
                {
                    // setup the tuning mode
                    owner().Properties["TuningMode"] = new SOLNOTECProperty<LightTunableTuningMode>(owner(), "TuningMode", null, null, null, null, false, true, false, null, null);
                    colorActionEstablish();
                }

                // Placed after all the properties are setup
                ((BaseDriverEntity)owner().Entity).RaiseDefinitionChangedEvent();

                // Perform the initial update, since polling will be enabled after driver initializes.
                Update();

                // Start the polling.  
                owner().startPolling();

            }
            catch (Exception e)
            {
                onException?.Invoke($"[{this.device().Name}] Link Exception", e);
            }

        }

        /// <summary>
        /// Callback from the SOLNOTEC device to notify the parent that the license state changed
        /// </summary>
        /// <param name="state"></param>
        public void licenseStateChanged(bool state)
        {
            ((SOLNOTECProperty<bool>)owner().Properties[LightStrings.LicensedProperty()]).Value = state;
        }

        /// <summary>
        /// This method allows for runtime querying of device properties, such as capabilities.
        /// </summary>
        /// <remarks>
        /// This method needs to call functions in other interfaces of InitialParametersClass class to get the information from the device.
        /// </remarks>
        public void RetrieveAttributes()
        {
            onConsole?.Invoke($"[{this.device().Name}] RetrieveAttributes");
        }

        /// <summary>
        /// Callback from driver to shutdown the device driver
        /// </summary>
        public void Dispose()
        {
            owner().stopPolling();

            rampTimer()?.Dispose();

            lock (_transitions)
            {
                foreach (var item in _transitions.Values)
                    item.Dispose();

                _transitions.Clear();
            }

        }

        /// <summary>
        /// This method will create an intensity or temperature transition for level changes
        /// </summary>
        /// <param name="name">Property name to update</param>
        /// <param name="value">Target value</param>
        /// <param name="transition">Transition time, if any</param>
        /// <param name="currentValue">Current value</param>
        private void transitionCreate(string name, double value, long? transition, double? currentValue)
        {
            onConsole?.Invoke($"[{this.device().Name}] transitionCreate Prop:{name}, Target:{value}, Transition: {SOLNOTECAction.getLongDisplay(transition)}ms");
            if (!owner().Properties.ContainsKey(name))
                return;

            transitionRemove(name);

            if (transition.GetValueOrDefault() <= 0)
                return;

            // Assign the transition
            ((SOLNOTECProperty<LevelTransition>)owner().Properties[name]).Value = new LevelTransition(value, transition.Value, currentValue);

            // Start a tracking timer to disable the transition.
            lock (_transitions)
            {
                _transitions[name] = new SOLNOTECTimer(() => transitionRemove(name), (double)transition.Value, false, true);
            }
        }

        /// <summary>
        /// This method removed a transition for a level change
        /// </summary>
        /// <param name="name"></param>
        private void transitionRemove(string name)
        {
            // Clear a transition
            onConsole?.Invoke($"[{this.device().Name}] transitionRemove NAME:{name}");

            lock (_transitions)
            {
                SOLNOTECTimer timer;

                if (_transitions.TryGetValue(name, out timer))
                {
                    timer.Dispose();
                    _transitions.Remove(name);
                }
            }

            SOLNOTECProperty<LevelTransition> p = (SOLNOTECProperty<LevelTransition>)owner().Properties[name];

            if (p.Value != null)
                p.Value = null;
        }

        /// <summary>
        /// Compute the relative step size of a device scale
        /// </summary>
        private static DriverEntityValueRelativeRange relativeRange(SOLNOTECScale scale)
        {
            double range = (scale.deviceMax - scale.deviceMin);

            return new DriverEntityValueRelativeRange(range > 0 ? 1 / range : 0.01);
        }

        /// <summary>
        /// Establish the polling of the device, if it supports polling
        /// </summary>
        /// <param name="func">Configuration apply callback</param>
        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                if (!this.device().hasPolling)
                    return;

                onConsole?.Invoke($"{LightStrings.LogPrefix()}[{this.device().Name}] establishAttributes isTesting:{owner().isTesting} Model:{this.device().Model} ID:{this.device().ID} Owner:{owner()}");

                owner().beginExtension(false, false);
                owner().Configuration.addStep(LightStrings.PollingStep());
                owner().Configuration.addPolling(this.device());
                owner().endExtension(func);
            }
            catch (Exception e)
            {
                onException?.Invoke($"[{this.device().Name}] establishAttributes Exception", e);
            }
        }

        /// <summary>
        /// No actions are established here.
        /// </summary>
        public void establishActions()
        {
        }

        /// <summary>
        /// Establish the events of the device
        /// </summary>
        public void establishEvents()
        {
            onConsole?.Invoke($"{LightStrings.LogPrefix()}[{this.device().Name}] establishEvents Owner:{owner()}");
        }

        /// <summary>
        /// Start the polling once the driver has initialized
        /// </summary>
        public void handleInitialization()
        {
            try
            {
                onConsole?.Invoke($"[{this.device().Name}] handleInitialization");
                owner().startPolling();
            }
            catch (Exception e)
            {
                onException?.Invoke($"[{this.device().Name}] handleInitialization", e);
            }
        }

        /// <summary>
        /// Report the on state of the device
        /// </summary>
        public void update()
        {
            try
            {
                onConsole?.Invoke($"{LightStrings.LogPrefix()}[{this.device().Name}] update isOn:{this.device().isOn}");
            }
            catch (Exception e)
            {
                onException?.Invoke($"[{this.device().Name}] update Exception", e);
            }
        }

        /// <summary>
        /// Sync all of the properties with the device, according to its category and mode
        /// </summary>
        public void Update()
        {
            onConsole?.Invoke($"{LightStrings.LogPrefix()}[{this.device().Name}] Update Category:{this.device().LightCategory} I:{this.device().I} isLicensed:{owner().isLicensed} isOn:{this.device().isOn} Mode:{this.device().Mode} isAvailable:{this.device().isAvailable}");

            if (!owner().isLicensed)
                return;

            try
            {
                using (((BaseDriverEntity)owner().Entity).PropertyChangeTracker.StartBatchedUpdate())
                {
                    ((SOLNOTECProperty<bool>)owner().Properties[LightStrings.LicensedProperty()]).Value = this.device().isAvailable;
                    ((SOLNOTECProperty<bool>)owner().Properties[LightStrings.AvailableProperty()]).Value = this.device().isAvailable;

                    if (!this.device().isAvailable)
                        return;

                    switch (this.device().LightCategory)
                    {
                        case SOLNOTECLightCat.switched:
                            ((SOLNOTECProperty<bool>)owner().Properties[LightStrings.IsOnProperty()]).Value = this.device().isOn;
                            break;

                        case SOLNOTECLightCat.dimmable:
                            updateIntensity();
                            break;

                        case SOLNOTECLightCat.dimmableTunable:
                            updateIntensity();
                            updateTemperature();
                            break;

                        case SOLNOTECLightCat.colorHSV:
                            updateIntensity();
                            updateHue();
                            updateSaturation();
                            break;

                        case SOLNOTECLightCat.colorHSVTunable:
                            if (this.device().Mode == SOLNOTECLightMode.hsv)
                            {
                                updateIntensity();
                                updateHue();
                                updateSaturation();
                            }
                            else if (this.device().Mode == SOLNOTECLightMode.cct)
                            {
                                updateIntensity();
                                updateTemperature();
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                onException?.Invoke($"[{this.device().Name}] Update Exception", e);
            }
        }

        private void intensityCommand(string function, bool up)
        {
            onConsole?.Invoke($"[{this.device().Name}] up/down theLicense:{function} theState:{up} isOn:{this.device().isOn} currentValue:{lastIntensity()}");

            if (!owner().isLicensed)
                return;

            // Start from the current known value, if the device isn't on, assume it is 0.
            double currentValue = (this.device().isOn) ? lastIntensity() : 0.0;

            if (function == LightStrings.StepFunction())
            {
                if (up)
                {
                    // Change to a specific amount for license sync
                    setIntensity(Math.Min(1.0, currentValue + 0.01), null);
                    return;
                }

                // Don't waste time if off
                if (!this.device().isOn)
                    return;

                // Change to a specific amount for license sync
                setIntensity(Math.Max(0.0, currentValue - 0.01), null);
                return;
            }

            if (function == LightStrings.RampFunction())
            {
                if (up == true || this.device().isOn)
                {
                    if (this.device().hasIntRamp)
                    {
                        if (up)
                            this.device().setIntUp();
                        else
                            this.device().setIntDown();
                    }
                    else
                    {
                        rampTimer()?.Dispose();

                        if (up && !this.device().isOn)
                            // Natively, do a small 1% change for UP
                            setIntensity(0.01, null);

                        setRampTimer(new SOLNOTECTimer(250, true, true));
                        rampTimer().onTimedout += () => intensityRampTimedout(up);
                    }

                }
                return;
            }

            if (function == LightStrings.StopFunction())
            { 
                if (this.device().hasIntRamp)
                    this.device().setIntStop();
                else
                    rampTimer()?.Dispose();
            }
        }

        /// <summary>
        /// This method is called to update the intensity and on state properties from the device
        /// </summary>
        public void updateIntensity()
        {
            onConsole?.Invoke($"[{this.device().Name}] updateIntensity: {this.device().I}, isLicensed:{owner().isLicensed} isOn:{this.device().isOn}");

            // Intensity is reliant is being off or on
            if (this.device().isOn)
                ((SOLNOTECProperty<double>)owner().Properties[LightStrings.IntensityProperty()]).Value = this.device().I;
            else
                ((SOLNOTECProperty<double>)owner().Properties[LightStrings.IntensityProperty()]).Value = 0.0;

            ((SOLNOTECProperty<bool>)owner().Properties[LightStrings.IsOnProperty()]).Value = (this.device().isOn && (this.device().I > 0.0));

            this.setLastIntensity(this.device().I);

            onIntensityChanged?.Invoke(this.device().I);
        }

        private void setIntensity(double intensity, long? transition)
        {
            try
            {
                onConsole?.Invoke($"[{this.device().Name}] {LightStrings.SetIntensityAction()}:{SOLNOTECAction.getDoubleDisplay(intensity)}, transition:{SOLNOTECAction.getLongDisplay(transition)}, {owner().isLicensed}");

                // Change constant based off a transition for the threshold detection
                transitionCreate(LightStrings.IntensityTransitionProperty(), intensity, transition, lastIntensity());

                // Push the targets
                this.device().I = intensity;
                this.device().TT = transition.GetValueOrDefault();

                // Issue the command
                this.device().setI();

                // Sync the monitored results
                updateIntensity();
            }
            catch (Exception e)
            {
                onException?.Invoke("Entity Definition.Dimming.[Mode]:Constant", e);
            }
        }

        /// <summary>
        /// Set up the on state property and the on and off actions
        /// </summary>
        private void establishIsOn()
        {
            onConsole?.Invoke($"[{this.device().Name}] establish IsOn");
            owner().Properties[LightStrings.IsOnProperty()] = new SOLNOTECProperty<bool>(owner(), LightStrings.IsOnProperty(), null, null, null, null, false, true, false, null, null);

            // Entity definition that turns the light on
            SOLNOTECAction.UI(owner(), LightStrings.PowerOnAction()).onExecuted += onPowerOn;

            // Entity definition that turns the light off
            SOLNOTECAction.UI(owner(), LightStrings.PowerOffAction()).onExecuted += onPowerOff;

        }

        /// <summary>
        /// Turn the light on or off and sync the on state and intensity
        /// </summary>
        private void setPower(bool isOn)
        {
            try
            {
                onConsole?.Invoke($"[{this.device().Name}] {LightStrings.IsOnProperty()} iAmOn:{this.device().isOn}, shouldBeOn:{isOn}, isLicensed:{owner().isLicensed}");

                if ((!((SOLNOTECProperty<bool>)owner().Properties[LightStrings.LicensedProperty()]).Value) || !owner().isLicensed)
                    return;

                ((SOLNOTECProperty<bool>)owner().Properties[LightStrings.IsOnProperty()]).Value = isOn;


                this.device().TT = 0;
                if (isOn) this.device().setOn();
                else this.device().setOff();

                if (this.device().isDimmable)
                    updateIntensity();

                onStateChanged?.Invoke(isOn);
            }
            catch (Exception e)
            {
                onException?.Invoke($"[{this.device().Name}] IsOn Set Exception", e);
            }
        }

        private DriverEntityValueRange cctRange()
        {
            return _cctRange;
        }
        private void setCctRange(DriverEntityValueRange b)
        {
            _cctRange = b;
        }
        private long lastTemperature()
        {
            return _lastTemperature;
        }
        private void setLastTemperature(long b)
        {
            _lastTemperature = b;
        }
        private string cctRangeName()
        {
            return _cctRangeName;
        }

        private void setCctRangeName(string b)
        {
            _cctRangeName = b;
        }
        private string temperaturePropertyName()
        {
            return _temperaturePropertyName;
        }

        private void setTemperaturePropertyName(string b)
        {
            _temperaturePropertyName = b;
        }
        private string temperatureActionName()
        {
            return _temperatureActionName;
        }

        private void setTemperatureActionName(string b)
        {
            _temperatureActionName = b;
        }
        private string temperatureUpActionName()
        {
            return _temperatureUpActionName;
        }

        private void setTemperatureUpActionName(string b)
        {
            _temperatureUpActionName = b;
        }
        private string temperatureDownActionName()
        {
            return _temperatureDownActionName;
        }

        private void setTemperatureDownActionName(string b)
        {
            _temperatureDownActionName = b;
        }
        private string temperatureTransitionName()
        {
            return _temperatureTransitionName;
        }

        private void setTemperatureTransitionName(string b)
        {
            _temperatureTransitionName = b;
        }
        private string temperatureParameterName()
        {
            return _temperatureParameterName;
        }

        private void setTemperatureParameterName(string b)
        {
            _temperatureParameterName = b;
        }
        private void establishTemperature()
        {
            onConsole?.Invoke($"[{this.device().Name}] establishTemperature isColor:{this.device().isColor}");

            // Set up standard size and scale of the CCT
            bool isColor = this.device().isColor;

            // Update Entries
            setCctRangeName((isColor) ? LightStrings.ColorCctRangeProperty() : LightStrings.CctRangeProperty());
            setTemperaturePropertyName((isColor) ? LightStrings.ColorCctProperty() : LightStrings.CctProperty());
            setTemperatureActionName((isColor) ? LightStrings.ColorSetCctAction() : LightStrings.SetCctAction());
            setTemperatureUpActionName((isColor) ? LightStrings.ColorCctUpAction() : LightStrings.CctUpAction());
            setTemperatureDownActionName((isColor) ? LightStrings.ColorCctDownAction() : LightStrings.CctDownAction());
            setTemperatureTransitionName((isColor) ? "SetCCTVRampingUpAction" : "SetIRampingUpAction");
            setTemperatureParameterName((isColor) ? "SetCCTVRampingDownAction" : "SetIRampingDownAction");

            setCctRange(new DriverEntityValueRange(this.device().cct.min, this.device().cct.max, 100));

            owner().Properties[cctRangeName()] = new SOLNOTECProperty<DriverEntityValueRange>(owner(), cctRangeName(), null, null, LightStrings.TemperatureUnit(), null, false, true, false, null, null)
            {
                Value = cctRange(),
            };

            owner().Properties[temperaturePropertyName()] = new SOLNOTECProperty<long>(owner(), temperaturePropertyName(), cctRangeName(), null, LightStrings.TemperatureUnit(), null, false, true, false, null, null);
            owner().Properties[temperatureTransitionName()] = new SOLNOTECProperty<LevelTransition>(owner(), temperatureTransitionName(), null, null, null, null, false, true, false, null, null);

            // Entity definition to set the temperature
            owner().Actions[temperatureActionName()] = new SOLNOTECAction(owner(), temperatureActionName(), null);
            owner().Actions[temperatureActionName()].AddParameter<long>(LightStrings.ValueParameter(), cctRangeName(), null, null, false, false, LightStrings.TemperatureUnit(), null);
            owner().Actions[temperatureActionName()].AddParameter<long>(LightStrings.TransitionParameter(), null, null, null, true, true, LightStrings.TransitionUnit(), null);
            owner().Actions[temperatureActionName()].Create(false);
            owner().Actions[temperatureActionName()].onExecuted += onTemperatureAction;

            // Entity definition that raises the temperature
            owner().Actions[temperatureUpActionName()] = new SOLNOTECAction(owner(), temperatureUpActionName(), null);
            owner().Actions[temperatureUpActionName()].AddEnumParameter<CommandFunction>(LightStrings.FunctionParameter(), LightStrings.FunctionParameterLabel());
            owner().Actions[temperatureUpActionName()].Create(false);
            owner().Actions[temperatureUpActionName()].onExecuted += onTemperatureUp;

            // Entity definition that lowers the temperature
            owner().Actions[temperatureDownActionName()] = new SOLNOTECAction(owner(), temperatureDownActionName(), null);
            owner().Actions[temperatureDownActionName()].AddEnumParameter<CommandFunction>(LightStrings.FunctionParameter(), LightStrings.FunctionParameterLabel());
            owner().Actions[temperatureDownActionName()].Create(false);
            owner().Actions[temperatureDownActionName()].onExecuted += onTemperatureDown;
        }
        private void temperatureCommand(string function, bool up)
        {
            onConsole?.Invoke($"[{this.device().Name}] up/down {function}, theState:{up}, isOn:{this.device().isOn}");

            if (!owner().isLicensed)
                return;

            // Don't waste time if off
            if ((!this.device().isOn) && function != LightStrings.StopFunction())
                return;

            long delta = (up) ? (long)cctRange().StepSize : (long)-cctRange().StepSize;

            if (function == LightStrings.StepFunction())
            {
                long newCCT = (long)(Math.Max(cctRange().Minimum ?? this.device().cct.min, Math.Min(cctRange().Maximum ?? this.device().cct.max, lastTemperature() + delta)));

                // Don't send it if it is at the boundary.
                if (newCCT == lastTemperature())
                    return;

                setTemperature(newCCT, null);
                return;
            }

            if (function == LightStrings.RampFunction())
            {
                if (this.device().hasCCTRamp)
                {
                    if (up)
                        this.device().setCCTUp();
                    else
                        this.device().setCCTDown();
                }
                else
                {
                    // Dispose, if a timer is present.
                    rampTimer()?.Dispose();

                    // Kick of the beginning of the timer for future stop
                    setRampTimer(new SOLNOTECTimer(250, true, true));
                    rampTimer().onTimedout += () => temperatureRampTimedout(up, delta);
                }
            }
            else if (function == LightStrings.StopFunction())
            {   // Stop ramping
                if (this.device().hasCCTRamp)
                    this.device().setCCTStop();
                else
                    rampTimer()?.Dispose();
            }
        }
        /// <summary>
        /// Update the device with the proper static and ramping indicators.
        /// </summary>
        public void updateTemperature()
        {
            onConsole?.Invoke($"[{this.device().Name}] updateTemperatureFb in:{lastTemperature()} device:{this.device().T} isOn:{this.device().isOn}, Scale [{cctRange().Minimum},{cctRange().Maximum}] isLicensed:{owner().isLicensed} isOn:{this.device().isOn}");

            // Temperature is reliant is being off or on
            if (this.device().isOn)
                ((SOLNOTECProperty<long>)owner().Properties[temperaturePropertyName()]).Value = this.device().T;

            this.setLastTemperature(this.device().T);

            // Set the tuning mode to white when the temperature is update only.
            ((SOLNOTECProperty<LightTunableTuningMode>)owner().Properties["TuningMode"]).Value = LightTunableTuningMode.White;

        }

        /// <summary>
        /// Send to the device a new temperature update.
        /// </summary>
        /// <param name="temperature"></param>
        /// <param name="transition"></param>
        private void setTemperature(long temperature, long? transition)
        {
            try
            {
                onConsole?.Invoke($"[{this.device().Name}] {temperaturePropertyName()}:DEVICE:{temperature}, transition(ms):{SOLNOTECAction.getLongDisplay(transition)}, {owner().isLicensed}");

                // Change constant based off a transition.
                transitionCreate(temperatureTransitionName(), (double)temperature, transition, (double)lastTemperature());

                // Push the targets
                this.device().T = (int)temperature;
                this.device().TT = transition.GetValueOrDefault();

                // Refresh the temperature
                updateTemperature();

                // Issue the command
                this.device().setT();
            }
            catch (Exception e)
            {
                onException?.Invoke($"[{this.device().Name}] Temperature Set Exception", e);
            }
        }

        private void onHSVAction(string id, IDictionary<string, DriverEntityValue> theResult)
        {
            try
            {
                // Did we receive at least one valid value?
                double? h = SOLNOTECAction.getDoubleNull(theResult, LightStrings.HueParameter());
                double? s = SOLNOTECAction.getDoubleNull(theResult, LightStrings.SaturationParameter());
                double? i = SOLNOTECAction.getDoubleNull(theResult, LightStrings.IntensityParameter());

                long? cct = (this.device().isCCT) ? SOLNOTECAction.getLongNull(theResult, temperatureParameterName()) : null;
                long? trans = SOLNOTECAction.getLongNull(theResult, LightStrings.TransitionParameter());

                if (owner().isTesting)
                {
                    // Update the indicators
                    onConsole?.Invoke($"[{this.device().Name}] intensity:{SOLNOTECAction.getDoubleDisplay(h)}, Hue:{SOLNOTECAction.getDoubleDisplay(s)}, Saturation:{SOLNOTECAction.getDoubleDisplay(i)}, CCT:{SOLNOTECAction.getLongDisplay(cct)}, transition:{SOLNOTECAction.getLongDisplay(trans)}, {String.Format(LightStrings.LicensedFormat(), owner().isLicensed)}");
                }

                if (!owner().isLicensed) return;

                // If the device is not licensed, don't adjust things.
                if (!((SOLNOTECProperty<bool>)owner().Properties[LightStrings.LicensedProperty()]).Value) return;

                if (trans == 0 && i == 0 && !this.device().isOn) return;

                using (((BaseDriverEntity)owner().Entity).PropertyChangeTracker.StartBatchedUpdate())
                {
                    // Push the targets
                    this.device().TT = trans.GetValueOrDefault();
                    this.device().I = (i != null) ? (double)i : this.device().I;

                    // Transition detection
                    if (i != null)
                        transitionCreate(LightStrings.IntensityTransitionProperty(), this.device().I, trans, lastIntensity());

                    if (h != null || s != null)
                    {
                        // For discrete operation, change these constants with in the transition loop.
                        if (cct == null)
                        {
                            // Change constant based off a transition
                            if (h != null)
                                transitionCreate(LightStrings.HueTransitionProperty(), (double)h, trans, this.device().H);

                            // Change constant based off a transition
                            if (s != null)
                                transitionCreate(LightStrings.SaturationTransitionProperty(), (double)s, trans, this.device().S);

                            this.device().H = (h != null) ? (double)h : this.device().H;
                            this.device().S = (s != null) ? (double)s : this.device().S;

                            // push the hardware
                            this.device().setHSV();

                            // Report the Updates, even if the same!
                            updateHue();
                            updateSaturation();
                            updateIntensity();
                            return;
                        }
                    }

                    // CCT and HSV are mutually exclusive, by CCT takes precendence.
                    if (cct != null)
                    {
                        // Change constant based off a transition
                        transitionCreate(temperatureTransitionName(), (double)cct, trans, (double)lastTemperature());
                        this.device().T = (int)cct.Value;

                        // push the hardware
                        this.device().setTV();

                        // Report the Updates, even if the same!
                        updateIntensity();
                        updateTemperature();
                    }
                    else
                    {
                        // I is set in both modes.
                        this.device().setI();

                        updateIntensity();
                    }
                }
            }
            catch (Exception e)
            {
                onException?.Invoke($"[{this.device().Name}]  colorSupportedEntityDefinitionCallback", e);
            }
        }

        private void onHueAction(string theId, IDictionary<string, DriverEntityValue> theResult)
        {
            try
            {
                if (!owner().isLicensed)
                    return;

                // Did we receive at least one valid value?
                double h = SOLNOTECAction.getDouble(theResult, LightStrings.ValueParameter());
                long? trans = SOLNOTECAction.getLongNull(theResult, LightStrings.TransitionParameter());

                onConsole?.Invoke($"[{this.device().Name}] SetHueAction:{SOLNOTECAction.getDoubleDisplay(h)}, transition:{SOLNOTECAction.getLongDisplay(trans)}, {owner().isLicensed}");

                // Change constant based off a transition
                transitionCreate(LightStrings.HueTransitionProperty(), h, trans, this.device().H);

                // Push the targets
                this.device().H = h;
                this.device().TT = trans.GetValueOrDefault();

                // Report the Updates, even if the same!
                updateHue();

                // Issue the command
                this.device().setH();
            }
            catch (Exception e)
            {
                onException?.Invoke($"[{this.device().Name}] onH_EntityDefinitionCallback", e);
            }
        }
        private void onSaturationAction(string theId, IDictionary<string, DriverEntityValue> theResult)
        {
            try
            {
                if (!owner().isLicensed)
                    return;

                // Did we receive at least one valid value?
                double s = SOLNOTECAction.getDouble(theResult, LightStrings.ValueParameter());
                long? trans = SOLNOTECAction.getLongNull(theResult, LightStrings.TransitionParameter());

                onConsole?.Invoke($"[{this.device().Name}] SetSaturationAction:{SOLNOTECAction.getDoubleDisplay(s)}, transition:{SOLNOTECAction.getLongDisplay(trans)}, {owner().isLicensed}");

                // Change constant based off a transition
                transitionCreate(LightStrings.SaturationTransitionProperty(), s, trans, this.device().S);

                // Push the targets
                this.device().S = s;
                this.device().TT = trans.GetValueOrDefault();

                // Report the Updates, even if the same!
                updateSaturation();

                // Issue the command
                this.device().setS();
            }
            catch (Exception e)
            {
                onException?.Invoke("onS_EntityDefinitionCallback", e);
            }
        }

        private void onIntensityAction(string theId, IDictionary<string, DriverEntityValue> theResult)
        {
            try
            {
                // Are we licensesd?
                if (!((SOLNOTECProperty<bool>)owner().Properties[LightStrings.LicensedProperty()]).Value || !owner().isLicensed)
                    return;

                // Did we receive at least one valid value?
                double i = SOLNOTECAction.getDouble(theResult, LightStrings.ValueParameter());
                long? trans = SOLNOTECAction.getLongNull(theResult, LightStrings.TransitionParameter());

                setIntensity(i, trans);
            }
            catch (Exception e)
            {
                onException?.Invoke("onI_EntityDefinitionCallback", e);
            }
        }
        private void onIntensityUp(string theId, IDictionary<string, DriverEntityValue> theResult)
        {
            intensityCommand(theResult[LightStrings.FunctionParameter()].ToString(), true);
        }
        private void onIntensityDown(string theId, IDictionary<string, DriverEntityValue> theResult)
        {
            intensityCommand(theResult[LightStrings.FunctionParameter()].ToString(), false);
        }
        private void onPowerOn(string theId, IDictionary<string, DriverEntityValue> theResult)
        {
            setPower(true);
        }
        private void onPowerOff(string theId, IDictionary<string, DriverEntityValue> theResult)
        {
            setPower(false);
        }
        private void onTemperatureAction(string theId, IDictionary<string, DriverEntityValue> theResult)
        {
            // Are we licensesd?
            if (!owner().isLicensed)
                return;

            // Did we receive at least one valid value?
            long delta = SOLNOTECAction.getLong(theResult, LightStrings.ValueParameter());
            long? trans = SOLNOTECAction.getLongNull(theResult, LightStrings.TransitionParameter());

            setTemperature(delta, trans);
        }
        private void onTemperatureUp(string theId, IDictionary<string, DriverEntityValue> theResult)
        {
            temperatureCommand(theResult[LightStrings.FunctionParameter()].ToString(), true);
        }
        private void onTemperatureDown(string theId, IDictionary<string, DriverEntityValue> theResult)
        {
            temperatureCommand(theResult[LightStrings.FunctionParameter()].ToString(), false);
        }

        /// <summary>
        /// Establish the methods and properties required, which varies with the device
        /// </summary>
        private void colorActionEstablish()
        {
            onConsole?.Invoke($"[{this.device().Name}] colorActionEstablish");

            // Entity definition to set hue, saturation, intensity and temperature together
            owner().Actions["SetHSVAction"] = new SOLNOTECAction(owner(), "SetHSVAction", null);

            if (this.device().isColor)
            {
                owner().Actions["SetHSVAction"].AddParameter<double>(LightStrings.HueParameter(), null, LightStrings.HueRangeProperty(), null, true, true, null, null);
                owner().Actions["SetHSVAction"].AddParameter<double>(LightStrings.SaturationParameter(), null, LightStrings.SaturationRangeProperty(), null, true, true, null, null);
            }

            owner().Actions["SetHSVAction"].AddParameter<double>(LightStrings.IntensityParameter(), null, LightStrings.IntensityRangeProperty(), null, true, true, null, null);

            if (this.device().isCCT)
                owner().Actions["SetHSVAction"].AddParameter<long>(temperatureParameterName(), cctRangeName(), null, null, true, true, LightStrings.TemperatureUnit(), null);

            owner().Actions["SetHSVAction"].AddParameter<long>(LightStrings.TransitionParameter(), null, null, null, true, true, LightStrings.TransitionUnit(), null);
            owner().Actions["SetHSVAction"].Create(false);
            owner().Actions["SetHSVAction"].onExecuted += onHSVAction;
        }

        /// <summary>
        /// Establish the method and properties required for color, which does not vary with the device
        /// </summary>
        private void setColorActionEstablish()
        {
            onConsole?.Invoke($"[{this.device().Name}] SetColorActionEstablish");
            // The hue range, from the device scale
            owner().Properties[LightStrings.HueRangeProperty()] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(owner(), LightStrings.HueRangeProperty(), null, null, null, null, false, true, false, null, null)
            {
                Value = relativeRange(this.device().HScale),
            };

            // The saturation range, from the device scale
            owner().Properties[LightStrings.SaturationRangeProperty()] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(owner(), LightStrings.SaturationRangeProperty(), null, null, null, null, false, true, false, null, null)
            {
                Value = relativeRange(this.device().SScale),
            };

            // Set up standard size and scale of the HSV
            owner().Properties[LightStrings.SaturationProperty()] = new SOLNOTECProperty<double>(owner(), LightStrings.SaturationProperty(), null, null, null, null, false, true, false, null, LightStrings.SaturationRangeProperty());
            owner().Properties[LightStrings.HueProperty()] = new SOLNOTECProperty<double>(owner(), LightStrings.HueProperty(), null, null, null, null, false, true, false, null, LightStrings.HueRangeProperty());
            owner().Properties[LightStrings.HueTransitionProperty()] = new SOLNOTECProperty<LevelTransition>(owner(), LightStrings.HueTransitionProperty(), null, null, null, null, false, true, false, null, null);
            owner().Properties[LightStrings.SaturationTransitionProperty()] = new SOLNOTECProperty<LevelTransition>(owner(), LightStrings.SaturationTransitionProperty(), null, null, null, null, false, true, false, null, null);

            owner().Actions["SetSaturationAction"] = new SOLNOTECAction(owner(), "SetSaturationAction", null);
            owner().Actions["SetSaturationAction"].AddParameter<double>(LightStrings.ValueParameter(), null, LightStrings.SaturationRangeProperty(), null, false, false, null, null);
            owner().Actions["SetSaturationAction"].AddParameter<long>(LightStrings.TransitionParameter(), null, null, null, true, true, LightStrings.TransitionUnit(), null);
            owner().Actions["SetSaturationAction"].Create(false);
            owner().Actions["SetSaturationAction"].onExecuted += onSaturationAction;

            owner().Actions["SetHueAction"] = new SOLNOTECAction(owner(), "SetHueAction", null);
            owner().Actions["SetHueAction"].AddParameter<double>(LightStrings.ValueParameter(), null, LightStrings.HueRangeProperty(), null, false, false, null, null);
            owner().Actions["SetHueAction"].AddParameter<long>(LightStrings.TransitionParameter(), null, null, null, true, true, LightStrings.TransitionUnit(), null);
            owner().Actions["SetHueAction"].Create(false);
            owner().Actions["SetHueAction"].onExecuted += onHueAction;
        }

        /// <summary>
        /// Establishes update of the saturation property
        /// </summary>
        private void updateSaturation()
        {
            onConsole?.Invoke($"[{this.device().Name}] Saturation:{this.device().S}, isOn:{this.device().isOn} isLicensed:{owner().isLicensed} isOn:{this.device().isOn}");

            // Saturation is reliant is being off or on
            if (this.device().isOn)
                ((SOLNOTECProperty<double>)owner().Properties[LightStrings.SaturationProperty()]).Value = this.device().S;

            ((SOLNOTECProperty<LightTunableTuningMode>)owner().Properties["TuningMode"]).Value = LightTunableTuningMode.Color;
        }

        /// <summary>
        /// Establishes update of the hue property
        /// </summary>
        private void updateHue()
        {
            onConsole?.Invoke($"[{this.device().Name}]Hue:{this.device().H}, isOn:{this.device().isOn} isLicensed:{owner().isLicensed} isOn:{this.device().isOn}");

            // Hue is reliant is being off or on
            if (this.device().isOn)
                ((SOLNOTECProperty<double>)owner().Properties[LightStrings.HueProperty()]).Value = this.device().H;

            ((SOLNOTECProperty<LightTunableTuningMode>)owner().Properties["TuningMode"]).Value = LightTunableTuningMode.Color;
        }
        private double lastIntensity()
        {
            return _lastIntensity;
        }
        private void setLastIntensity(double b)
        {
            _lastIntensity = b;
        }
        private void dimmableActionEstablish()
        {
            onConsole?.Invoke($"[{this.device().Name}] dimmableActionEstablish");

            // Set up standard size and scale of the intensity
            owner().Properties[LightStrings.IntensityRangeProperty()] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(owner(), LightStrings.IntensityRangeProperty(), null, null, null, null, false, true, false, null, null)
            {
                Value = new DriverEntityValueRelativeRange(0.01),
            };
            owner().Properties[LightStrings.IntensityProperty()] = new SOLNOTECProperty<double>(owner(), LightStrings.IntensityProperty(), null, null, null, null, false, true, false, null, LightStrings.IntensityRangeProperty());
            owner().Properties[LightStrings.IntensityTransitionProperty()] = new SOLNOTECProperty<LevelTransition>(owner(), LightStrings.IntensityTransitionProperty(), null, null, null, null, false, true, false, null, null);

            // Entity definition to set the intensity
            owner().Actions[LightStrings.SetIntensityAction()] = new SOLNOTECAction(owner(), LightStrings.SetIntensityAction(), null);
            owner().Actions[LightStrings.SetIntensityAction()].AddParameter<double>(LightStrings.ValueParameter(), null, LightStrings.IntensityRangeProperty(), null, false, false, null, null);
            owner().Actions[LightStrings.SetIntensityAction()].AddParameter<long>(LightStrings.TransitionParameter(), null, null, null, true, true, LightStrings.TransitionUnit(), null);
            owner().Actions[LightStrings.SetIntensityAction()].Create(false);
            owner().Actions[LightStrings.SetIntensityAction()].onExecuted += onIntensityAction;

            // Entity definition that raises the intensity
            owner().Actions[LightStrings.IntensityUpAction()] = new SOLNOTECAction(owner(), LightStrings.IntensityUpAction(), null);
            owner().Actions[LightStrings.IntensityUpAction()].AddEnumParameter<CommandFunction>(LightStrings.FunctionParameter(), LightStrings.FunctionParameterLabel());
            owner().Actions[LightStrings.IntensityUpAction()].Create(false);
            owner().Actions[LightStrings.IntensityUpAction()].onExecuted += onIntensityUp;

            // Entity definition that lowers the intensity
            owner().Actions[LightStrings.IntensityDownAction()] = new SOLNOTECAction(owner(), LightStrings.IntensityDownAction(), null);
            owner().Actions[LightStrings.IntensityDownAction()].AddEnumParameter<CommandFunction>(LightStrings.FunctionParameter(), LightStrings.FunctionParameterLabel());
            owner().Actions[LightStrings.IntensityDownAction()].Create(false);
            owner().Actions[LightStrings.IntensityDownAction()].onExecuted += onIntensityDown;
        }
        #endregion
    };
}
