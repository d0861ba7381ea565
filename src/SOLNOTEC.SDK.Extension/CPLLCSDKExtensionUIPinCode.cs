/*
 * Locks the device page behind a PIN read from configuration and locks it again after a timeout.
 * establishAttributes declares the PIN and timeout items when the settings ask for them, and
 * retrieveAttributes loads the PIN and resets the lock state. The keypad's sequence action calls
 * enter, which unlocks on a matching PIN and starts the timer; when the timer fires, relock locks
 * the page again. Both state changes go through changed, which refreshes the keypad's visibility,
 * raises the matching entity event and calls the matching public callback. The timer is shared
 * state that timerExtend and stopTimer guard with _sync.
 */
namespace SOLNOTEC.SDK.Extension
{
    using SOLNOTEC.BaseClass;
    using SOLNOTEC.Support;

    using System;

    /// <summary>
    /// PIN-code protection of the device page: the PIN and its timeout are configuration items, a keypad on the page
    /// unlocks it, and it locks again when the timeout runs out (<see cref="timerExtend"/> restarts it on activity).
    /// </summary>
    public class CPLLCSDKExtensionUIPinCode : CPLLCSDKExtensionUIBase
    {
        /// <summary>
        /// Called after a timeout locks the page again, following the entity event.
        /// </summary>
        public Action onPinLocked;
        /// <summary>
        /// Called after a matching PIN unlocks the page, following the entity event.
        /// </summary>
        public Action onPinUnLocked;
        /// <summary>
        /// Guards replacing and disposing _timer, so timerExtend and stopTimer do not interleave.
        /// </summary>
        private readonly object _sync = new object();
        private string _pin = string.Empty;
        /// <summary>
        /// Starts true so the page counts as locked until retrieveAttributes decides from the
        /// loaded PIN.
        /// </summary>
        private bool _locked = true;
        /// <summary>
        /// The pending relock; null when no timeout is running.
        /// </summary>
        private SOLNOTECTimer _timer;

        #region Constructor

        public CPLLCSDKExtensionUIPinCode(ICPLLCOwner Core, SOLNOTECBaseDevice device, CPLLCSDKDeviceSettings settings, int iSerialOffset)
        {
            this.setOwner(Core);
            this.setSettings(settings);
            this.setCoverType(settings?.coverType);
            this.setType("PIN Code");
            this.setId(iSerialOffset);
            this.Prefix = "pin";
            this.hasEnable = false;
        }

        #endregion

        #region Values

        /// <summary>True when a PIN protects the page.</summary>
        public bool hasPinCode => this._pin != string.Empty;

        private const string kPin = "pinCode";

        private const string kExpire = "pinExpire";

        private string prMessage => this.solnotecName + ".message";

        private string prError => this.solnotecName + ".error";

        private string caEnter => this.solnotecName + ".enter";

        private string evLocked => this.solnotecName + ".locked";

        private string evUnlocked => this.solnotecName + ".unlocked";

        #endregion

        #region Lifecycle

        public override void Dispose()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Disposing");
            this.stopTimer();
        }

        public override void establishAttributes()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Attributes promptPin {this.getSettings().promptPin}");
            if (this.getSettings().promptPin)
            {
                this.getOwner().Configuration.addString(kPin, "PIN Code", "PIN asked before the page can be used, empty for none", this.getSettings().defPin, false, true);
                // The timeout is in minutes, bounded to 0..1440, which is at most one day.
                this.getOwner().Configuration.addNumber(kExpire, "PIN Timeout", "Minutes the page stays unlocked, 0 for ever", this.getSettings().pinExpire, 0, 1440, false, false);
            }
        }

        /// <summary>Reads the PIN and its timeout into the settings; the page starts locked when a PIN is set.</summary>
        public override void retrieveAttributes()
        {
            CPLLCSDKDeviceSettings s = this.getSettings();
            if (s.promptPin)
            {
                // A missing PIN item becomes an empty string, which means no PIN.
                s.initialPin = this.getOwner().Configuration.getString(kPin) ?? string.Empty;
                s.pinExpire = this.getOwner().Configuration.getLong(kExpire);
            }
            // This is read outside the promptPin check, so a PIN given only through the settings
            // still protects the page.
            this._pin = s.initialPin ?? string.Empty;
            // Discards any relock still pending from before the reload, since the lock state is
            // set again on the next line.
            this.stopTimer();
            // With no PIN the page starts unlocked, and with a PIN it starts locked whatever its
            // state before.
            this._locked = this.hasPinCode;
            onConsole?.Invoke($"{this.Id} {this.getType()} Retrieve Attributes hasPinCode {this.hasPinCode} expire {s.pinExpire}");
        }

        public override void establishProperties()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Properties");
            this.addProperty<string>(this.prMessage);
            this.addProperty<string>(this.prError);
            base.establishProperties();
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Actions");
            this.addSequenceAction<string>(this.caEnter, friendlyName(this.getSettings()?.coverType, "Enter PIN"), "pin", this.enter, "STRING", null, null);
        }

        public override void establishEvents()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Events hasEvent {this.hasEvent}");
            // Both events are removed first, so a repeated call does not add them twice and
            // turning hasEvent off drops them.
            this.removeEvent(this.evLocked);
            this.removeEvent(this.evUnlocked);
            if (this.hasEvent)
            {
                this.addEvent(this.evLocked, friendlyName(this.getSettings()?.coverType, "PIN Locked"));
                this.addEvent(this.evUnlocked, friendlyName(this.getSettings()?.coverType, "PIN Unlocked"));
            }
        }

        /// <summary>The keypad line, shown while the page is locked.</summary>
        public override string createUI(int size = 15)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Create UI size {size}");
            return CPLLCSDKUIX.uiBeginOfLine("pinCode", size)
                + CPLLCSDKUIX.uiId(this.Id)
                + CPLLCSDKUIX.uiMessageLabel(this.prMessage)
                + CPLLCSDKUIX.uiErrorText(this.prError)
                + CPLLCSDKUIX.uiProceedAction(this.caEnter)
                + this.uiCommon()
                + CPLLCSDKUIX.uiEndofLine();
        }

        public override void initializeUI()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Initialize UI");
            this.setProperty(this.prMessage, "Enter PIN");
            this.setProperty(this.prError, string.Empty);
            this.updateUI();
            this.setUIInitialized(true);
        }

        /// <summary>Shows the keypad when <paramref name="visible"/>, a PIN is set and the page is locked (<paramref name="locked"/> false never shows it).</summary>
        public override void updateUI(bool locked = true, bool visible = true)
        {
            // Whatever was asked, the base always receives true as its second argument.
            base.updateUI(visible && locked && this.hasPinCode && this._locked, true);
        }

        #endregion

        #region Lock

        /// <summary>Restarts the timeout while the page is unlocked.</summary>
        public void timerExtend()
        {
            lock (this._sync)
            {
                if (this._locked || !this.hasPinCode)
                {
                    return;
                }
                // The previous timer is disposed before a new one replaces it, so each call
                // restarts the countdown instead of adding a second relock.
                this._timer?.Dispose();
                // The setting is in minutes and the timer takes seconds, so a timeout of 5 gives
                // 300.0.
                this._timer = new SOLNOTECTimer(this.relock, this.getSettings().pinExpire * 60.0);
            }
        }

        private void enter(string pin)
        {
            // This is plain string equality, and with no PIN set every entry fails.
            bool match = this.hasPinCode && pin == this._pin;
            onConsole?.Invoke($"{this.Id} {this.getType()} PIN entered, match {match}");
            // The error text is refreshed on each attempt, so a correct entry clears an earlier
            // "Wrong PIN".
            this.setProperty(this.prError, match ? string.Empty : "Wrong PIN");
            // A correct PIN while the page is already unlocked only clears the error: the timer is
            // not restarted and no event is raised.
            if (!match || !this._locked)
            {
                return;
            }
            // The flag is cleared before timerExtend runs, because timerExtend returns at once
            // while the page is locked.
            this._locked = false;
            this.timerExtend();
            this.changed(this.evUnlocked, this.onPinUnLocked);
        }

        private void relock()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} PIN timeout, locking");
            // Disposes the timer that just fired and clears the field, so a later timerExtend
            // starts from nothing.
            this.stopTimer();
            this._locked = true;
            this.changed(this.evLocked, this.onPinLocked);
        }

        private void changed(string eventId, Action callback)
        {
            // The keypad's visibility is updated first, then the entity event is raised, then the
            // callback runs.
            this.updateUI();
            this.raiseEvent(eventId);
            callback?.Invoke();
        }

        private void stopTimer()
        {
            lock (this._sync)
            {
                this._timer?.Dispose();
                this._timer = null;
            }
        }

        #endregion
    }
}
