/*
 * Presents a shower device as a driver page with a temperature gauge, information text, start and
 * stop buttons, a target-temperature slider and ten preset buttons, plus optional enable/disable
 * and PIN extensions. The constructor builds the extensions from the device's temperature range.
 * Link wires their handlers and draws the page, and the establish methods register attributes,
 * properties, actions and events with the owner. update pushes device state to the widgets and
 * icons and fires a mode event on each mode change. Button and slider handlers send user input
 * back to the device, with temperatures converted between device and display units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
   public partial class CPLLCSDKDeviceShower : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
   {
      /// <summary>
      /// Labels for the status text and for the mode events; a mode missing here shows an empty
      /// label and has no event, so _initializeMode finds no key to trigger.
      /// </summary>
      private static readonly Dictionary<SOLNOTECShowerMode, string> modeNames = new Dictionary<SOLNOTECShowerMode, string>
      {
         { SOLNOTECShowerMode.off      , "Stop"     },
         { SOLNOTECShowerMode.adjusting, "Adjusting"  },
         { SOLNOTECShowerMode.almostReady, "Almost Ready" },
         { SOLNOTECShowerMode.ready, "Ready"    },
         { SOLNOTECShowerMode.paused   , "Paused"   },
      };

      /// <summary>
      /// Number of preset buttons and the status screen size; presets take serial offsets 100 to
      /// 109.
      /// </summary>
      public const int cMaximum = 10;

      private                Action<string>                 _onConsole;
      private                SOLNOTECShowerDevice              _device;
      private                ICPLLCOwner                    _owner;
      private                CPLLCSDKDeviceSettings         _settings;
      private                CPLLCSDKExtensionUIScreen      _statusObject;
      private                CPLLCSDKExtensionUIEnableDisable _enableDisable;
      private                CPLLCSDKExtensionUIPinCode     _pinCode;
      private                CPLLCSDKExtensionUIRadialGauge<long> _gaugeTemp;
      private                CPLLCSDKExtensionUITextDisplay _textTemp;
      private                CPLLCSDKExtensionUIButton      _btnStart;
      private                CPLLCSDKExtensionUIButton      _btnStop;
      private                CPLLCSDKExtensionUISlider<long> _sliderTemp;
      private                List<CPLLCSDKExtensionUIButton> _btnPresets = new List<CPLLCSDKExtensionUIButton>();
      /// <summary>
      /// Last mode seen by _initializeMode; it starts at the enum's default value, so a first
      /// reported mode equal to that value fires no event.
      /// </summary>
      private                SOLNOTECShowerMode                _mode;
      public                 Action<string, Exception>      onException;
      /// <summary>
      /// Optional hook run inside establishAttributes after the extensions' own items and before
      /// endExtension, for extra configuration items.
      /// </summary>
      public                 Action                         addAttributes;

      /// <summary>
      /// Returns the handler only while the owner is testing, or when there is no owner; the setter
      /// always stores it.
      /// </summary>
      public Action<string> onConsole
      {
         get => (this._owner?.isTesting ?? true) ? this._onConsole : null;
         set => this._onConsole = value;
      }

      /// <summary>
      /// Fields must be assigned before the widgets are built, because _tempMin, _tempMax,
      /// _tempSlider and _getUnit read _device and _settings. Gauge bounds, slider range and slider
      /// unit format are computed once here.
      /// </summary>
      public CPLLCSDKDeviceShower(ICPLLCOwner owner, SOLNOTECShowerDevice device)
      {
         try
         {
            // report through the owner until the caller sets its handler.
            this.onException = owner.Base.onException;
            this._device = device;
            this._owner = owner;
            this._settings = owner.Settings;

            // main.
            if (this._settings.hasEnableDisable == true)
            {
               // Only created when the settings ask for it; without it Link draws the page as
               // enabled.
               this._enableDisable = new CPLLCSDKExtensionUIEnableDisable(this._owner, type: "enableDevice", id: 0);
            }

            this._statusObject = new CPLLCSDKExtensionUIScreen(Core: this._owner,
                                                               device: this._device,
                                                               settings: this._settings,
                                                               screenSize: cMaximum);

            this._pinCode = new CPLLCSDKExtensionUIPinCode(Core: this._owner
                                                         , device: this._device
                                                         , settings: this._settings
                                                         , iSerialOffset: 20
                                                          );

            // device.
            this._gaugeTemp = new CPLLCSDKExtensionUIRadialGauge<long>(Core: this._owner, Name: "temperature", iSerialOffset: 60, min: this._tempMin, max: this._tempMax, iSizeMultiple: 3);
            this._textTemp   = new CPLLCSDKExtensionUITextDisplay(Core: this._owner, Name: "information", iSerialOffset: 30, iSizeMultiple: 3);
            // In Link, start is wired to handleStart, which calls setOn(0), and stop to
            // handleStop.
            this._btnStart   = this._createButton(iSerialOffset: 40, Label: $"Increase Temperature" , icon: iconUp);
            this._btnStop  = this._createButton(iSerialOffset: 41, Label: $"Stop", icon: iconDown);
            this._sliderTemp = this._tempSlider(iSerialOffset: 50, Label: "Target Temperature");

            // presets
            for(int i = 1; i <= cMaximum; i++)
            {
               // Preset i gets offset 100 + i - 1: preset 1 gets 100 and preset 10 gets 109.
               this._btnPresets.Add(this._createButton(iSerialOffset: 100 + i - 1, Label: $"Preset {i}", icon: string.Empty));
            }
         }
         catch (Exception e)
         {
            this.onException?.Invoke($"Problem in constructor for '{this._device?.Name}'", e);
         }
      }

      /// <summary>
      /// Disposes every extension; _buttons covers start, stop and all presets.
      /// </summary>
      public void Dispose()
      {
         this._enableDisable?.Dispose();
         this._statusObject?.Dispose();
         this._pinCode?.Dispose();
         this._gaugeTemp?.Dispose();
         this._textTemp?.Dispose();
         this._sliderTemp?.Dispose();
         foreach (var button in this._buttons)
         {
            button?.Dispose();
         }
      }

      /// <summary>
      /// Handlers are wired before updateUIInitialize and updateUI so those calls can report.
      /// updateUIInitialize sets isInitialized, so updateUI then skips its own initialization.
      /// </summary>
      public void Link()
      {
         try
         {
            this.onConsole?.Invoke($"{_tag} is linking <{this._device.Name}>, {this._settings.isTesting}");

            // if device enable/disable is enabled, process.
            if (this._enableDisable != null)
            {
               // Extensions get the raw _onConsole field, not the gated onConsole property, so
               // they hold the handler whatever the testing flag.
               this._enableDisable.onConsole     =  this._onConsole;
               this._enableDisable.onException   += this.onException;
               this._enableDisable.onValueChanged += this.handleEnableDisable;
            }
            else
            {
               // No enable/disable extension: the page is built in its enabled form right away.
               this.enableDisableUI(state: true);
            }

            this._statusObject.onConsole     =  this._onConsole;
            this._statusObject.onException   += this.onException;

            this._gaugeTemp.onConsole     =  this._onConsole;
            this._gaugeTemp.onException   += this.onException;

            this._textTemp.onConsole     =  this._onConsole;
            this._textTemp.onException   += this.onException;

            this._pinCode.onConsole   =  this._onConsole;
            this._pinCode.onException += this.onException;
            this._pinCode.Link(isTesting: this._settings.isTesting);
            this._pinCode.onPinLocked   += this.handlePinCodeLocked;
            this._pinCode.onPinUnLocked += this.handlePinCodeUnlocked;

            // buttons.
            this._link(this._btnStart , this.handleStart);
            this._link(this._btnStop, this.handleStop);

            // presets
            for (int i = 0; i < this._btnPresets.Count; i++)
            {
               // j copies the loop value, so each lambda keeps its own preset number. The button
               // at index 0 calls setOn(1); a captured i would be read after the loop ends.
               int j = i + 1;
               this._link(this._btnPresets[i], () => this._device.setOn(j));
            }

            // temperature slider.
            this._sliderTemp.onConsole    =  this._onConsole;
            this._sliderTemp.onException  += this.onException;
            // Assigned with =, so it replaces any earlier slider handler; exception handlers are
            // added with +=.
            this._sliderTemp.onValueChanged     = this.handleTempChange;

            // initialize interface.
            this.updateUIInitialize();

            // update states.
            this.updateUI();
         }
         catch (Exception e)
         {
            this.onException?.Invoke($"Problem in Link for '{this._device.Name}'", e);
         }
      }

      /// <summary>
      /// Gives a button the console and exception handlers and sets its press action, replacing any
      /// earlier one.
      /// </summary>
      private void _link(CPLLCSDKExtensionUIButton uiButton, Action action)
      {
         uiButton.onConsole    = this._onConsole;
         uiButton.onException  += this.onException;
         uiButton.onButtonPressed = action;
      }

      /// <summary>
      /// Writes the licenseValid property that establishProperties creates.
      /// </summary>
      public void licenseStateChanged(bool state)
      {
         this.onConsole?.Invoke($"{_tag} license state changed <{this._device?.Name}>, {state}");
         this._owner.Properties[$"{_licenseValid}"].Value = state;
      }

      public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
      {
         try
         {
            this.onConsole?.Invoke($"{_tag} is establishing attributes for <{this._device?.Name}>, {this._owner.isTesting}");

            // All items added between beginExtension and endExtension(func): status, PIN,
            // enable/disable, then the addAttributes hook.
            this._owner.beginExtension();

            this._statusObject.establishAttributes();
            this._pinCode.establishAttributes();
            this._enableDisable?.establishAttributes();
            this.addAttributes?.Invoke();

            this._owner.endExtension(func);
         }
         catch (Exception e)
         {
            this.onException?.Invoke($"Problem in establishAttributes for <{this._device.Name}>", e);
         }
      }

      public void RetrieveAttributes()
      {
         this.onConsole?.Invoke($"{_tag} is retrieving attributes for <{this._device?.Name}>");


         // PIN attributes are read first so hasPin is current before enableDisableUI rebuilds the
         // page, whose header reads it.
         this._pinCode?.retrieveAttributes();
         this._settings.hasPin = this._pinCode?.hasPinCode       ?? false;
         this._statusObject?.retrieveAttributes();
         this._enableDisable?.retrieveAttributes();

         // Without an enable/disable extension the page is shown enabled.
         this.enableDisableUI(state: this._enableDisable?.State ?? true);
      }

      public void establishProperties()
      {
         try
         {
            this.onConsole?.Invoke($"{_tag} is establishing properties for <{this._device?.Name}>");
            this._owner.Base.establishPropertiesUI();
            this._owner.Base.establishPropertiesMain();

            this._owner.Properties[$"{_licenseValid}"] = new SOLNOTECProperty<bool>(Core: this._owner, Name: $"{_licenseValid}");
            // Starts true; updateUIDevice later overwrites it with the device's availability.
            this._owner.Properties[$"{_licenseValid}"].Value = true;

            this._enableDisable?.establishProperties();
            this._pinCode?.establishProperties();
            this._gaugeTemp.establishProperties();
            this._textTemp.establishProperties();
            this._sliderTemp.establishProperties();

            foreach (var button in this._buttons)
            {
               button.establishProperties();
            }
         }
         catch (Exception e)
         {
            this.onException?.Invoke($"Problem in establishProperties for <{this._device.Name}>", e);
         }
      }

      /// <summary>
      /// Only the enable/disable, PIN, slider and button extensions register actions; gauge and
      /// text display have none.
      /// </summary>
      public void establishActions()
      {
         this.onConsole?.Invoke($"{_tag} is establishing actions for <{this._device?.Name}>");

         this._enableDisable?.establishActions();
         this._pinCode?.establishActions();
         _sliderTemp.establishActions();

         foreach (var button in this._buttons)
         {
            button.establishActions();
         }
      }

      public void establishEvents()
      {
         try
         {
            this.onConsole?.Invoke($"{_tag} is establishing events for <{this._device?.Name}>");
            // Enable/disable and PIN events are set up whatever hasEvents says.
            this._enableDisable?.establishEvents();
            this._pinCode?.establishEvents();

            // clean up existing events.
            foreach (var mode in modeNames)
            {
               SOLNOTECEvent.Remove(Core: this._owner, name: _eventName(mode: mode.Key));
            }

            if (!this._settings.hasEvents)
            {
               return;
            }

            foreach (var button in this._buttons)
            {
               button.establishEvents();
            }

            foreach (var mode in modeNames)
            {
               // One event per mapped mode, labelled, for example, "Mode → Ready".
               this._owner.Events[_eventName(mode: mode.Key)] = new SOLNOTECEvent(Core: this._owner, name: _eventName(mode: mode.Key), label: $"Mode → {mode.Value}", useGroup: true);
            }
         }
         catch (Exception e)
         {
            this.onException?.Invoke($"Problem in establishEvents for <{this._device.Name}>", e);
         }
      }

      /// <summary>
      /// Joins "event" with the enum member name, so mode ready gives "eventready".
      /// </summary>
      private static string _eventName(SOLNOTECShowerMode mode)
      {
         return String.Format(_eventModeFormat, _eventModeName, mode);
      }

      /// <summary>
      /// Fires only on a change of mode. The new mode is stored even when no matching event exists,
      /// for example with events off.
      /// </summary>
      private void _initializeMode()
      {
         this.onConsole?.Invoke($"{_tag} initializing mode for <{this._device.Name}>, {this._mode}, {this._device.mode}");
         // only if it changed. ignore initial request.
         if (this._device.mode == this._mode)
         {
            return;
         }

         this._mode = this._device.mode;
         string eventName = _eventName(mode: this._device.mode);

         // trigger mode event.
         if (this._owner.Events.ContainsKey(eventName))
         {
            this._owner.Events[eventName].Trigger();
         }
      }

      /// <summary>
      /// update returns early while the owner is initializing, unlicensed or in error, so this may
      /// change nothing.
      /// </summary>
      public void handleInitialization()
      {
         this.onConsole?.Invoke($"{_tag} initalizing UI for <{this._device?.Name}>");

         this.update();
      }

      /// <summary>
      /// Disabled shows an empty status page and sets the hidden marker "SOLNOTEC_SDK_HIDDEN
      /// visible-false"; updateDeviceIcons then leaves that marker in place.
      /// </summary>
      public void enableDisableUI(bool state)
      {
         this.onConsole?.Invoke($"{_tag} updating EnableDisable state for <{this._device.Name}>, {state}");

         string value        = state ? this.uiMain() : this.uiMainOff();
         string hiddenValue = state ? string.Empty : $"{_hidden} visible-false";

         using(this._owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
         {
            this._owner.Properties["uiMain"].Value                 = value;
            this._owner.Properties["uiMainHiddenValue"].Value      = hiddenValue;
         }

         this.updateDeviceIcons(state);
      }

      /// <summary>
      /// Start and stop share one button group. Presets are grouped in pairs: with 10 presets, i
      /// runs 0, 2, …, 8, giving five groups. An odd count leaves one button in the last group
      /// through Math.Min.
      /// </summary>
      private string uiMain()
      {
         this.onConsole?.Invoke($"{_tag} applying UI in enabled state for <{this._device.Name}>, {this._settings.hasHome}, {this._settings.hasRoom}, {this._settings.hasTileOnly}, {this._settings.hasPin}");

         string uiButtons  = CPLLCSDKUIX.uiButtonGroupBegin(18)
                           + this._btnStart.createUI(21)
                           + this._btnStop.createUI(21)
                           + CPLLCSDKUIX.uiButtonGroupEnd(18);

         string uiPresets = string.Empty;
         for (int i = 0; i < this._btnPresets.Count; i += 2)
         {
            uiPresets += CPLLCSDKUIX.uiButtonGroupBegin(18) + String.Concat(this._btnPresets.GetRange(index: i, count: Math.Min(2, this._btnPresets.Count - i)).ConvertAll(button => button.createUI(21))) +  CPLLCSDKUIX.uiButtonGroupEnd(18);
         }

         return
            CPLLCSDKUIX.uiHeader(this._settings.hasHome, this._settings.hasRoom, tile: this._settings.hasTileOnly, pin: this._settings.hasPin) +
            CPLLCSDKUIX.uiPageBegin(page: $"{_statusPage}") +
            this._pinCode?.createUI(size: 15) +
            CPLLCSDKUIX.uiControlGroupBegin(visible: "change", indent: 12) +
            this._gaugeTemp.createUI(15) +
            this._textTemp.createUI(15) +
            uiButtons +
            this._sliderTemp.createUI(15) +
            uiPresets +
            CPLLCSDKUIX.uiControlGroupEnd(indent: 12) +
            CPLLCSDKUIX.uiPageEnd() +
            CPLLCSDKUIX.uiFooter();
      }

      private string uiMainOff()
      {
         this.onConsole?.Invoke($"{_tag} applying UI in disabled state for <{this._device.Name}>");
         return
            CPLLCSDKUIX.uiHeader(this._settings.hasHome, this._settings.hasRoom) +
            CPLLCSDKUIX.uiPageBegin($"{_statusPage}") +
            CPLLCSDKUIX.uiPageEnd() +
            CPLLCSDKUIX.uiFooter();
      }

      /// <summary>
      /// The tile text is the mode and temperature when enabled, or "Disabled". The image is
      /// iconClose while running, otherwise iconOpen.
      /// </summary>
      private void updateDeviceIcons(bool state)
      {
         string icon     = state ? this.deviceIcon()    : "Disabled";
         string hiddenIcon = this._device.isRunning     ? this._settings.iconClose : this._settings.iconOpen;
         this.onConsole?.Invoke($"{_tag} updating device icons for <{this._device.Name}>, state: {state}, icon: {icon}, hiddenIcon: {hiddenIcon}");

         using (this._owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
         {
            this._owner.Properties["uiImage"].Value                 = hiddenIcon;
            this._owner.Properties["uiName"].Value                  = this._settings.uiTitle;
            this._owner.Properties["uiMainValue"].Value             = icon;
            // When disabled, the hidden value set by enableDisableUI is kept.
            if (state) this._owner.Properties["uiMainHiddenValue"].Value = icon; // disabled: keep enableDisableUI's hidden marker
         }
      }

      /// <summary>
      /// Mode name alone when unavailable or not running; otherwise the temperature in display
      /// units is added, for example "Ready 38°C".
      /// </summary>
      private string deviceIcon()
      {
         string modeName = this.modeName();
         if((this._device.isAvailable == false) || (this._device.isRunning == false))
         {
            return modeName;
         }

         return $"{modeName} {this.temperatureFormat(this._device.currentTemp)}°{this._getUnit()}";
      }

      /// <summary>
      /// Availability is checked first, so an unavailable device reads "Unavailable" whatever its
      /// mode.
      /// </summary>
      private string modeName()
      {
         if(this._device.isAvailable == false)
         {
            return "Unavailable";
         }

         string label = string.Empty;
         return modeNames.TryGetValue(this._device.mode, out label) ? label : string.Empty;
      }

      public void update()
      {
         this.onConsole?.Invoke($"{_tag} is updating device states for <{this._device.Name}>, {this._device.mode}, {this._device.currentTemp}, {this._device.targetTemp.value}, {this._device.activeName}");

         // Nothing is refreshed while the owner reports an error, is initializing or is
         // unlicensed.
         if(this._owner.Base._hasError || this._owner.initializing || !this._owner.isLicensed)
         {
            return;
         }

         try
         {
            using (this._owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
               this.updateUIDevice();
            }

            // handle device states.
            this.updateDeviceIcons(state: this._enableDisable?.State ?? true);
            this._initializeMode();
         }
         catch (Exception e)
         {
            this.onException?.Invoke($"Problem in update for <{this._device.Name}>", e);
         }
      }

      private void updateUIDevice()
      {
         this.onConsole?.Invoke($"{_tag} updating UI Device for <{this._device.Name}>, {this._device.mode}, {this._device.targetTemp.value}, {this._device.presets.Count}");

         // licenseValid carries the device's availability here.
         this._owner.Properties[$"{_licenseValid}"].Value = this._device.isAvailable;

         double currentTemp  = this.temperatureFormat(this._device.currentTemp );
         double targetTemp  = this.temperatureFormat(this._device.targetTemp.value);
         // While running, current and target are both shown; otherwise only the target.
         string infoLine1   = this._device.isRunning ? $"Current: {currentTemp}°{this._getUnit()}<br/>Target: {targetTemp}°{this._getUnit()}" : $"Target: {targetTemp}°{this._getUnit()}";
         // Shown only with a timer, while running and with time left: timeRemaining 125 gives
         // "2:05 remaining".
         string infoLine2   = this._device.hasTimer && this._device.isRunning  && (this._device.timeRemaining > 0) ? $"{this._device.timeRemaining / 60}:{this._device.timeRemaining % 60:00} remaining" : string.Empty;
         this._textTemp.setText(text1: this.modeName(), text2: infoLine1, extra: this._device.activeName, text3: infoLine2);

         // The rounded current temperature is clamped to the gauge bounds: 8.4 °C with a minimum
         // of 10 shows 10.
         this._gaugeTemp.setValue(Math.Max(this._tempMin, Math.Min(this._tempMax, (long) Math.Round(currentTemp))));
         this._gaugeTemp.setLines($"{currentTemp}°{this._getUnit()}", $"Target: {targetTemp}°{this._getUnit()}", this.modeName());
         // The slider gets the rounded target without clamping to its range.
         this._sliderTemp.setValue((long) Math.Round(targetTemp));

         this._updateDevicePresets();
      }

      /// <summary>
      /// Preset i takes the device's name when the device has that many presets; otherwise it keeps
      /// its current text and cannot change. With 3 presets, buttons 4 to 10 stay "Preset n". Every
      /// button executes only while the device is available.
      /// </summary>
      private void _updateDevicePresets()
      {
         for (int i = 0; i < this._btnPresets.Count; i++)
         {
            bool hasPreset  = i < this._device.presets.Count;
            string presetName = hasPreset ? this._device.presets[i] : this._btnPresets[i].Value.text;
            this._btnPresets[i].updateUI(uiText: presetName, extra: string.Empty, canChange: hasPreset, canExecute: this._device.isAvailable);
         }

         // update buttons.
         this._btnStart.updateUI(this._btnStart.Value.text, this._btnStart.Value.icon, true, this._device.isAvailable);
         this._btnStop.updateUI(this._btnStop.Value.text, this._btnStop.Value.icon, true, this._device.isAvailable);
      }

      /// <summary>
      /// Update the user interface for initial startup.
      /// </summary>
      public void updateUIInitialize()
      {
         this.onConsole?.Invoke($"{_tag} initializing UI Device for <{this._device.Name}>, {this._settings.uiTitle}");

         // All initial widget setup and the device values go out in one batched change.
         using (this._owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
         {
            this._owner.Properties["uiName"].Value         = this._settings.uiTitle;

            this._enableDisable?.initializeUI();

            this._pinCode?.initializeUI();

            this._gaugeTemp.initializeUI();

            this._textTemp.initializeUI();

            this._sliderTemp.initializeUI();
            foreach (var button in this._buttons)
            {
               button.initializeUI();
            }

            this.updateUIDevice();
         }

         this.updateDeviceIcons(state: this._enableDisable?.State ?? true);
         // Set last, so updateUI stops calling this method after the first pass.
         this._owner.isInitialized = true;
      }

      /// <summary>
      /// Uses the same guard as update and initializes once. Afterwards it only redraws the PIN
      /// code, shown locked and visible; device values come from update.
      /// </summary>
      public void updateUI()
      {
         try
         {
            this.onConsole?.Invoke($"{_tag} is updating UI for SOLNOTECLiving: {this._device.Name}, device not available={this._owner.Base._hasError}, initializing={this._owner.initializing}, license valid={this._owner.isLicensed}, enabled={this._owner.isEnabled}");

            if (this._owner.Base._hasError || this._owner.initializing || this._owner.isLicensed == false)
            {
               return;
            }

            if(this._owner.isInitialized == false)
            {
               this.updateUIInitialize();
            }

            using (this._owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
               this._pinCode?.updateUI(locked: true, visible: true);
            }
         }
         catch (Exception e)
         {
            this.onException?.Invoke($"Problem in updateUI for <{this._device.Name}>", e);
         }
      }

      private void handleEnableDisable(bool state)
      {
         this.onConsole?.Invoke($"{_tag} handling UI enable/disable action, <{this._device?.Name}>, {state}");
         this.enableDisableUI(state);
      }

      /// <summary>
      /// Both PIN handlers copy hasPinCode into settings, which the page header reads the next time
      /// uiMain runs.
      /// </summary>
      private void handlePinCodeLocked()
      {
         this.onConsole?.Invoke($"{_tag} handling UI pin lock for <{this._device.Name}>");
         this._settings.hasPin = this._pinCode.hasPinCode;
      }

      private void handlePinCodeUnlocked()
      {
         this.onConsole?.Invoke($"{_tag} handling UI pin unlock for <{this._device.Name}>");
         this._settings.hasPin = this._pinCode.hasPinCode;
      }

      private void handleStart()
      {
         // Preset buttons send 1 to 10; start sends 0.
         this._device.setOn(0);
      }

      private void handleStop()
      {
         this._device.setOff();
      }

      private void handleTempChange(long state)
      {
         this.onConsole?.Invoke($"{_tag} handling UI temperature change for <{this._device?.Name}>, {state}, hasUI: {this._settings.isDevice}");

         // Every slider move extends the PIN timer, even when no command is sent.
         this._pinCode?.timerExtend();

         if (this._settings.isDevice)
         {
            // The display value is converted to the device unit and rounded, then sent only when
            // settings.isDevice is set.
            this._device.setTargetTemp(Math.Round(this.temperatureSet(state)));
         }
      }

      private bool isCelsius()
      {
         // The settings pick the display unit, given whether the device itself is Celsius.
         return this._settings.isCelsius(!this._device.useFahrenheit);
      }

      private string _getUnit()
      {
         return this.isCelsius() ? "C" : "F";
      }

      /// <summary>
      /// Converts a device-unit value to the display unit, unchanged when the units match. A
      /// Celsius device shown in Fahrenheit turns 40 into 104; a Fahrenheit device shown in Celsius
      /// turns 104 into 40.
      /// </summary>
      private double temperatureFormat(double temperatureInCelsius)
      {
         if (this.isCelsius() == !this._device.useFahrenheit)
         {
            return temperatureInCelsius;
         }

         // convert between celsius and fahrenheit
         return !this.isCelsius() ? temperatureInCelsius * 9.0 / 5.0 + 32.0 : (temperatureInCelsius - 32.0) * 5.0 / 9.0;
      }

      private long _tempMin
      {
         // Floor of the converted device minimum, but never above 10 °C or 50 °F: a device minimum
         // of 35 °C gives 10.
         get => Math.Min(this.isCelsius() ? _deviceMinC : _deviceMinF, (long)Math.Floor(this.temperatureFormat(this._device.targetTemp.min)));
      }

      private long _tempMax
      {
         // Ceiling of the converted device maximum: 45.2 gives 46.
         get => (long)Math.Ceiling(this.temperatureFormat(this._device.targetTemp.max));
      }

      /// <summary>
      /// Inverse of temperatureFormat, from display unit back to device unit: 104 shown in
      /// Fahrenheit for a Celsius device gives 40.
      /// </summary>
      private double temperatureSet(double temp)
      {
         if (this.isCelsius() == !this._device.useFahrenheit)
         {
            return temp;
         }

         // convert between celsius and fahrenheit
         return !this.isCelsius() ? (temp - 32.0) * 5.0 / 9.0 : temp * 9.0 / 5.0 + 32.0;
      }

      /// <summary>
      /// Unnamed, active buttons with an action and no configuration attributes; the label serves
      /// as both text and UI text.
      /// </summary>
      private CPLLCSDKExtensionUIButton _createButton(int iSerialOffset, string Label, string icon)
      {
         return new CPLLCSDKExtensionUIButton( Core:      this._owner
                                             , Name:      null
                                             , iSerialOffset: iSerialOffset
                                             , value: new CPLLCSDKUIXButton
                                                     {
                                                        text = Label,
                                                        uiText = Label,
                                                        icon = icon,
                                                        active = true,
                                                        hasAction = true,
                                                        noAttributes = true
                                                     }
                                              );
      }

      private CPLLCSDKExtensionUISlider<long> _tempSlider(int iSerialOffset, string Label)
      {
         CPLLCSDKExtensionUISlider<long> slider = new CPLLCSDKExtensionUISlider<long>(Core:         this._owner,
                                                                        Name:         Label,
                                                                        iSerialOffset: iSerialOffset,
                                                                        info: string.Empty)
         {
            Label = Label,
            hasSave = false,
            useGroup = false,
            Format = $"{_between}{this._getUnit()}"
         };
         // Ceiling of the minimum and floor of the maximum keep the slider inside the device
         // range: 35.5 to 45.2 gives 36 to 45, in steps of 1 display degree.
         slider.setRange(Min: (long)Math.Ceiling(this.temperatureFormat(this._device.targetTemp.min)), Max: (long)Math.Floor(this.temperatureFormat(this._device.targetTemp.max)), Increment: 1);
         return slider;
      }

      /// <summary>
      /// Start, stop, then presets; used for disposal, the establish steps and UI initialization.
      /// </summary>
      private IEnumerable<CPLLCSDKExtensionUIButton> _buttons
      {
         get
         {
            yield return this._btnStart;
            yield return this._btnStop;

            for (int i = 0; i < this._btnPresets.Count; i++)
            {
               yield return this._btnPresets[i];
            }
         }
      }

      private const string         _tag                = nameof(CPLLCSDKDeviceShower);
      private const string         _licenseValid       = "licenseValid";
      private const string         _hidden             = "SOLNOTEC_SDK_HIDDEN";
      /// <summary>
      /// Page name passed to uiPageBegin for both the enabled and disabled page.
      /// </summary>
      private const string         _statusPage         = "mediaController";
      private const string         _eventModeName       = "event";
      private const string         _eventModeFormat     = "{0}{1}";
      private const string         _between            = "<br/>to<br/>";
      private const string         iconUp              = "icon-up";
      private const string         iconDown            = "icon-down";
      /// <summary>
      /// Upper bounds for the gauge minimum in Celsius and Fahrenheit, used by _tempMin.
      /// </summary>
      private const long           _deviceMinC         = 10;
      private const long           _deviceMinF         = 50;
   }
}
