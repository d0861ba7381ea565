/*
 * Backs an on/off control whose state lives in Value, with properties that carry the value, label
 * and secondary text to the UI. Input from the UI or from the optional On/Off sequence actions
 * goes through handleValue, which stores the state, saves it when saving is enabled and calls
 * onValueChanged. A state reported by the device goes through setValue instead: it updates the
 * display and raises the on or off event only on a real change, and never calls onValueChanged.
 * The saved state is declared in establishAttributes and loaded in retrieveAttributes before
 * initializeUI pushes it out.
 */
namespace SOLNOTEC.SDK.Extension
{
    using System;

    /// <summary>
    /// An on/off switch with a label and a secondary text (the on/off text by default): the UI (and the optional on/off
    /// sequence actions) set it and call <see cref="onValueChanged"/>; the device shows its state through <see cref="setValue"/>.
    /// </summary>
    public class CPLLCSDKExtensionUIToggleSwitch : CPLLCSDKExtensionUIBase
    {
        /// <summary>
        /// Invoked only from handleValue, so values shown through setValue never reach this
        /// callback.
        /// </summary>
        public Action<bool> onValueChanged;
        private string _label;
        /// <summary>
        /// Stays null until the first setValue or setSecondary, and updateUI writes it as it is.
        /// </summary>
        private string _secondary;

        #region Constructor

        public CPLLCSDKExtensionUIToggleSwitch(ICPLLCOwner owner, string type, int id, string onText, string offText)
        {
            this.setOwner(owner);
            this.setSettings(owner?.Settings);
            this.setType(type);
            this.setId(id);
            this.OnText = onText;
            this.OffText = offText;
            this.Prefix = "ts";
            // The type doubles as the first label until setLabel or initializeUI(label) replaces
            // it.
            this._label = type;
        }

        #endregion

        #region Values

        public string OnText { get; set; }

        public string OffText { get; set; }

        /// <summary>Page opened from the switch (null for none).</summary>
        public string Navigation { get; set; }

        public bool Value { get; private set; }

        private string prValue => this.solnotecName + ".value";

        private string prLabel => this.solnotecName + ".label";

        private string prSecondary => this.solnotecName + ".secondary";

        /// <summary>
        /// Key under which the state is saved; it is built from solnotecName, so each switch saves
        /// separately.
        /// </summary>
        private string svValue => $"$TS%{this.solnotecName}$";

        private string caOn => this.getCA() + " - On";

        private string caOff => this.getCA() + " - Off";

        private string evOn => this.solnotecName + ".on";

        private string evOff => this.solnotecName + ".off";

        /// <summary>Shows a state reported by the device (no callback); the secondary text becomes the on/off text.</summary>
        public void setValue(bool value)
        {
            // The change is judged against the previous Value before it is overwritten.
            // initializeUI therefore calls setValue(Value) without raising an event: a restored
            // true compared with true is no change.
            bool changed = value != this.Value;
            this.Value = value;
            // Any custom text set through setSecondary is replaced here by the on or off text.
            this._secondary = value ? this.OnText : this.OffText;
            this.setProperty(this.prValue, value);
            this.setProperty(this.prSecondary, this._secondary);
            if (changed)
            {
                this.raiseEvent(value ? this.evOn : this.evOff);
            }
        }

        public void setLabel(string label)
        {
            this._label = label;
            this.setProperty(this.prLabel, label);
        }

        public void setSecondary(string text)
        {
            this._secondary = text;
            this.setProperty(this.prSecondary, text);
        }

        #endregion

        #region Lifecycle

        public override void Dispose()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Disposing");
        }

        public override void establishAttributes()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Attributes hasSave {this.hasSave}");
            if (this.hasSave)
            {
                this.addSaved<bool>(this.svValue, this.Value);
            }
        }

        public override void retrieveAttributes()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Retrieve Attributes hasSave {this.hasSave}");
            if (this.hasSave)
            {
                // Loads the saved state, falling back to the current Value; the property is
                // assigned directly, so no event and no callback fire.
                this.Value = this.getSaved<bool>(this.svValue, this.Value);
            }
        }

        public override void establishProperties()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Properties");
            this.addProperty<bool>(this.prValue);
            this.addProperty<string>(this.prLabel);
            this.addProperty<string>(this.prSecondary);
            base.establishProperties();
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Actions hasSequence {this.hasSequence}");
            this.addSetAction<bool>(this.prValue, this.handleValue);
            // The existing On/Off actions are removed first, so running this again does not
            // duplicate them, and a switch whose hasSequence is now false loses them.
            this.removeAction(this.caOn);
            this.removeAction(this.caOff);
            if (this.hasSequence)
            {
                this.addSequenceAction(this.caOn, friendlyName(this.getType(), this.OnText), () => this.handleValue(true));
                this.addSequenceAction(this.caOff, friendlyName(this.getType(), this.OffText), () => this.handleValue(false));
            }
        }

        public override void establishEvents()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Events hasEvent {this.hasEvent}");
            // Uses the same remove-then-add pattern as establishActions, for the on and off
            // events.
            this.removeEvent(this.evOn);
            this.removeEvent(this.evOff);
            if (this.hasEvent)
            {
                this.addEvent(this.evOn, friendlyName(this.getType(), this.OnText));
                this.addEvent(this.evOff, friendlyName(this.getType(), this.OffText));
            }
        }

        public override string createUI(int indent = 15)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Create UI indent {indent} navigation {this.Navigation}");
            // A null or empty Navigation produces no navigate attribute, because navigate returns
            // it unchanged and uiAttribute drops empty values.
            return CPLLCSDKUIX.uiBeginOfLine("toggle", indent)
                + CPLLCSDKUIX.uiId(this.Id)
                + CPLLCSDKUIX.uiLabel(this.prLabel)
                + CPLLCSDKUIX.uiSecondaryLabel(this.prSecondary)
                + CPLLCSDKUIX.uiToggleValue(this.prValue)
                + CPLLCSDKUIX.uiButtonAction(this.setCommand(this.prValue))
                + CPLLCSDKUIX.uiNavigation(this.Navigation)
                + this.uiCommon()
                + CPLLCSDKUIX.uiEndofLine();
        }

        public override void initializeUI()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Initialize UI {this._label} value {this.Value}");
            this.setProperty(this.prLabel, this._label);
            this.setValue(this.Value);
            this.setUIInitialized(true);
        }

        public void initializeUI(string label)
        {
            this._label = label;
            this.initializeUI();
        }

        /// <summary>Writes the value, texts and visible/enabled state again.</summary>
        public override void updateUI(bool visible = true, bool enabled = true)
        {
            // The base visibility and enabling are written first; then the cached value and texts
            // are sent again without raising events.
            base.updateUI(visible, enabled);
            this.setProperty(this.prValue, this.Value);
            this.setProperty(this.prLabel, this._label);
            this.setProperty(this.prSecondary, this._secondary);
        }

        #endregion

        #region Handlers

        /// <summary>A value from the UI or a sequence action (runs only while active).</summary>
        private void handleValue(bool value)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Value {value}");
            this.setValue(value);
            if (this.hasSave)
            {
                // Only input from the UI or a sequence is saved; states shown through setValue are
                // not stored here.
                this.storeSaved<bool>(this.svValue, value);
            }
            // The callback runs after the display and the saved value are updated, so a handler
            // that reads Value sees the new state.
            this.onValueChanged?.Invoke(value);
        }

        #endregion
    }
}
