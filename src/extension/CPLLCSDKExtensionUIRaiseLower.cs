namespace SOLNOTEC.SDK.Extension
{
    using Crestron.DeviceDrivers.EntityModel.Data;

    using System;

    /// <summary>
    /// A value of type <typeparamref name="T"/> within a range, stepped up and down by raise/lower buttons (or set by the
    /// optional sequence action); each change from the UI calls <see cref="onValueChanged"/>.
    /// </summary>
    public class CPLLCSDKExtensionUIRaiseLower<T> : CPLLCSDKExtensionUIBase
    {
        public Action<T> onValueChanged;
        private readonly string _info;
        private readonly string _name;
        private T _min;
        private T _max;
        private T _step;

        #region Constructor

        /// <param name="info">Units shown with the value.</param>
        /// <param name="name">Display name of the sequence action and the change event.</param>
        public CPLLCSDKExtensionUIRaiseLower(ICPLLCOwner owner, string type, int id, string info, string name)
        {
            this.setOwner(owner);
            this.setSettings(owner?.Settings);
            this.setCoverType(owner?.Settings?.coverType);
            this.setType(type);
            this.setId(id);
            this._info = info;
            this._name = name ?? type;
            this.Prefix = "rl";
        }

        #endregion

        #region Values

        /// <summary>Text shown with the control (default: the type).</summary>
        public string Label { get; set; }

        /// <summary>Id of the sequence action that sets the value (none when empty).</summary>
        public string SequenceName { get; set; }

        public T Value { get; private set; }

        private string prValue => this.solnotecName + ".value";

        private string prRange => this.solnotecName + ".range";

        private string prLabel => this.solnotecName + ".label";

        private string prFormat => this.solnotecName + ".format";

        private string svValue => $"$RL%{this.solnotecName}$";

        private string caRaise => this.solnotecName + ".raise";

        private string caLower => this.solnotecName + ".lower";

        private string evChanged => this.solnotecName + ".changed";

        private string label => this.Label ?? this.getType();

        public void setRange(T min, T max, T step)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Set range {min}..{max} step {step}");
            this._min = min;
            this._max = max;
            this._step = step;
            this.setProperty(this.prRange, this.range());
        }

        /// <summary>Shows a value reported by the device (no callback).</summary>
        public void setValue(T value)
        {
            this.Value = this.clamp(value);
            this.setProperty(this.prValue, this.Value);
        }

        private DriverEntityValueRange range() => new DriverEntityValueRange(num(this._min), num(this._max), num(this._step));

        private T clamp(T value) => num(this._max) > num(this._min) ? of(Math.Max(num(this._min), Math.Min(num(this._max), num(value)))) : value;

        private static double num(T value) => Convert.ToDouble(value);

        private static T of(double value) => (T)Convert.ChangeType(value, typeof(T));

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
                this.addSaved<T>(this.svValue, this.Value);
            }
        }

        public override void retrieveAttributes()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Retrieve Attributes hasSave {this.hasSave}");
            if (this.hasSave)
            {
                this.Value = this.clamp(this.getSaved<T>(this.svValue, this.Value));
            }
        }

        public override void establishProperties()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Properties");
            this.addProperty<DriverEntityValueRange>(this.prRange).Value = this.range();
            this.addProperty<T>(this.prValue, this.prRange).Value = this.Value;
            this.addProperty<string>(this.prLabel);
            this.addProperty<string>(this.prFormat);
            base.establishProperties();
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Actions sequence {this.SequenceName} hasSequence {this.hasSequence}");
            this.addSetAction<T>(this.prValue, this.handleValue);
            this.addSequenceAction(this.caRaise, friendlyName(this.getSettings()?.coverType, this._name + " Raise"), () => this.handleValue(of(num(this.Value) + num(this._step))));
            this.addSequenceAction(this.caLower, friendlyName(this.getSettings()?.coverType, this._name + " Lower"), () => this.handleValue(of(num(this.Value) - num(this._step))));
            if (string.IsNullOrEmpty(this.SequenceName))
            {
                return;
            }
            this.removeAction(this.SequenceName);
            if (this.hasSequence)
            {
                this.addSequenceAction<T>(this.SequenceName, friendlyName(this.getSettings()?.coverType, "Set " + this._name), this.label, this.handleValue, typeof(T).Name, this.prRange, null);
            }
        }

        public override void establishEvents()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Events hasEvent {this.hasEvent}");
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

        public override void initializeUI()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Initialize UI value {this.Value}");
            this.setProperty(this.prLabel, this.label);
            this.setProperty(this.prFormat, this._info ?? string.Empty);
            this.setProperty(this.prRange, this.range());
            this.setProperty(this.prValue, this.Value);
            this.setUIInitialized(true);
        }

        public override void updateUI(bool visible = true, bool enabled = true)
        {
            base.updateUI(visible, enabled);
            this.setProperty(this.prValue, this.Value);
        }

        #endregion

        #region Handlers

        /// <summary>A value from the UI, the raise/lower buttons or the sequence action (runs only while active).</summary>
        private void handleValue(T value)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Value {value} isActive {this.isActive}");
            T previous = this.Value;
            this.setValue(value);
            if (this.hasSave)
            {
                this.storeSaved<T>(this.svValue, this.Value);
            }
            if (num(previous) != num(this.Value))
            {
                this.raiseEvent(this.evChanged);
            }
            this.onValueChanged?.Invoke(this.Value);
        }

        #endregion
    }
}
