/*
 * Offers a bounded value that raise and lower buttons move by one step. setRange stores the bounds
 * and step in the base class. establishActions binds the set action, both buttons and, when a name
 * is set, a sequence action to the base's handleValue, which clamps, saves and reports the value.
 * A change event is declared when hasEvent is set and raised through the changed override.
 */
namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A value of type <typeparamref name="T"/> within a range, stepped up and down by raise/lower buttons (or set by the
    /// optional sequence action); each change from the UI calls <see cref="CPLLCSDKExtensionUIRange{T}.onValueChanged"/>.
    /// </summary>
    public class CPLLCSDKExtensionUIRaiseLower<T> : CPLLCSDKExtensionUIRange<T>
    {
        private readonly string _name;

        #region Constructor

        /// <param name="info">Units shown with the value.</param>
        /// <param name="name">Display name of the sequence action and the change event.</param>
        public CPLLCSDKExtensionUIRaiseLower(ICPLLCOwner owner, string type, int id, string info, string name) : base(owner, type, id, info, "rl")
        {
            // A null name falls back to the type.
            this._name = name ?? type;
        }

        #endregion

        #region Values

        /// <summary>Id of the sequence action that sets the value (none when empty).</summary>
        public string SequenceName { get; set; }

        private string caRaise => this.solnotecName + ".raise";

        private string caLower => this.solnotecName + ".lower";

        private string evChanged => this.solnotecName + ".changed";

        public void setRange(T min, T max, T step)
        {
            this.storeRange(min, max, step);
        }

        #endregion

        #region Lifecycle

        public override void establishAttributes()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Attributes hasSave {this.hasSave}");
            if (this.hasSave)
            {
                // The current value is the default of the saved item.
                this.addSaved<T>(this.svValue, this.Value);
            }
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Actions sequence {this.SequenceName} hasSequence {this.hasSequence}");
            this.addSetAction<T>(this.prValue, this.handleValue);
            // Moves one step up from the current value, so Value 20 with step 5 gives 25. Because
            // handleValue clamps, at a maximum of 100 the value stays 100 and no change event is
            // raised, though onValueChanged is still called.
            this.addSequenceAction(this.caRaise, friendlyName(this.getSettings()?.coverType, this._name + " Raise"), () => this.handleValue(of(num(this.Value) + num(this._step))));
            // The mirror of raise: one step down, clamped at the minimum.
            this.addSequenceAction(this.caLower, friendlyName(this.getSettings()?.coverType, this._name + " Lower"), () => this.handleValue(of(num(this.Value) - num(this._step))));
            // Without a sequence name no sequence action is touched.
            if (string.IsNullOrEmpty(this.SequenceName))
            {
                return;
            }
            // The action is removed first, so a repeated call does not add it twice and turning
            // hasSequence off drops it.
            this.removeAction(this.SequenceName);
            if (this.hasSequence)
            {
                // The parameter is named by the label, typed by the CLR name of T (such as "Int32"
                // for int) and bounded by the range property.
                this.addSequenceAction<T>(this.SequenceName, friendlyName(this.getSettings()?.coverType, "Set " + this._name), this.label, this.handleValue, typeof(T).Name, this.prRange, null);
            }
        }

        public override void establishEvents()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Events hasEvent {this.hasEvent}");
            // The event is removed first for the same reason as the sequence action.
            this.removeEvent(this.evChanged);
            if (this.hasEvent)
            {
                this.addEvent(this.evChanged, friendlyName(this.getSettings()?.coverType, this._name + " Changed"));
            }
        }

        public override string createUI(int indent = 15)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Create UI indent {indent}");
            return CPLLCSDKUIX.uiBeginOfLine("raiselower", indent)
                + CPLLCSDKUIX.uiId(this.Id)
                + CPLLCSDKUIX.uiLabel(this.prLabel)
                + CPLLCSDKUIX.uiValue(this.prValue)
                + CPLLCSDKUIX.uiBound("range", this.prRange)
                + CPLLCSDKUIX.uiFormat(this.prFormat)
                + CPLLCSDKUIX.uiCommand("raiseAction", this.caRaise)
                + CPLLCSDKUIX.uiCommand("lowerAction", this.caLower)
                + this.uiCommon()
                + CPLLCSDKUIX.uiEndofLine();
        }

        public override void updateUI(bool visible = true, bool enabled = true)
        {
            base.updateUI(visible, enabled);
            // Pushes the value again after the base update.
            this.setProperty(this.prValue, this.Value);
        }

        #endregion

        #region Handlers

        /// <summary>A change from the UI, the raise/lower buttons or the sequence action raises the change event.</summary>
        protected override void changed()
        {
            // Reached only from handleValue when the numeric value differs from before, so
            // setValue from the device does not raise it.
            this.raiseEvent(this.evChanged);
        }

        #endregion
    }
}
