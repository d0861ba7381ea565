namespace SOLNOTEC.SDK.Extension
{
    using Crestron.DeviceDrivers.EntityModel.Data;

    using System;

    /// <summary>
    /// A slider holding a value of type <typeparamref name="T"/> within a range; the UI (and an optional sequence action)
    /// sets it and calls <see cref="onValueChanged"/>, the device updates it through <see cref="setValue"/>.
    /// </summary>
    public class CPLLCSDKExtensionUISlider<T> : CPLLCSDKExtensionUIBase
    {
        public Action<T> onValueChanged;
        private readonly string _info;
        private T _min;
        private T _max;
        private T _step;

        #region Constructor

        /// <param name="info">Units shown beside the value when no <see cref="Format"/> is given.</param>
        public CPLLCSDKExtensionUISlider(ICPLLCOwner Core, string Name, int iSerialOffset, string info)
        {
            this.setOwner(Core);
            this.setSettings(Core?.Settings);
            this.setCoverType(Core?.Settings?.coverType);
            this.setType(Name);
            this.setId(iSerialOffset);
            this._info = info;
            this.Prefix = "sl";
        }

        #endregion

        #region Values

        /// <summary>Text shown with the slider (default: the type).</summary>
        public string Label { get; set; }

        /// <summary>Format text shown with the value (default: the units).</summary>
        public string Format { get; set; }

        public T Value { get; private set; }

        private string prValue => this.solnotecName + ".value";

        private string prRange => this.solnotecName + ".range";

        private string prLabel => this.solnotecName + ".label";

        private string prFormat => this.solnotecName + ".format";

        private string svValue => $"$SL%{this.solnotecName}$";

        private string caValue => this.solnotecName + ".set";

        private string label => this.Label ?? this.getType();

        public void setRange(T Min, T Max, T Increment)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Set range {Min}..{Max} step {Increment}");
            this._min = Min;
            this._max = Max;
            this._step = Increment;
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

        /// <summary>Declares the saved value (when <c>hasSave</c>) with its default.</summary>
        public void establishAttributes(T defaultValue)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Attributes default {defaultValue} hasSave {this.hasSave}");
            this.Value = this.clamp(defaultValue);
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
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Actions hasSequence {this.hasSequence}");
            this.addSetAction<T>(this.prValue, this.handleValue);
            this.removeAction(this.caValue);
            if (this.hasSequence)
            {
                this.addSequenceAction<T>(this.caValue, friendlyName(this.getSettings()?.coverType, "Set " + this.label), this.label, this.handleValue, typeof(T).Name, this.prRange, null);
            }
        }

        public override string createUI(int indent = 15)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Create UI indent {indent} useGroup {this.useGroup}");
            int inner = this.useGroup ? indent + 3 : indent;
            string slider = CPLLCSDKUIX.uiBeginOfLine("slider", inner)
                + CPLLCSDKUIX.uiId(this.Id)
                + CPLLCSDKUIX.uiLabel(this.prLabel)
                + CPLLCSDKUIX.uiSliderValue(this.prValue)
                + CPLLCSDKUIX.uiBound("range", this.prRange)
                + CPLLCSDKUIX.uiFormat(this.prFormat)
                + this.uiCommon()
                + CPLLCSDKUIX.uiEndofLine();
            return this.useGroup ? CPLLCSDKUIX.uiControlGroupBegin(indent) + slider + CPLLCSDKUIX.uiControlGroupEnd(indent) : slider;
        }

        public override void initializeUI()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Initialize UI value {this.Value}");
            this.setProperty(this.prLabel, this.label);
            this.setProperty(this.prFormat, this.Format ?? this._info ?? string.Empty);
            this.setProperty(this.prRange, this.range());
            this.setProperty(this.prValue, this.Value);
            this.setUIInitialized(true);
        }

        #endregion

        #region Handlers

        /// <summary>A value from the UI or the sequence action (runs only while active).</summary>
        private void handleValue(T value)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Value {value} isActive {this.isActive}");
            this.setValue(value);
            if (this.hasSave)
            {
                this.storeSaved<T>(this.svValue, this.Value);
            }
            this.onValueChanged?.Invoke(this.Value);
        }

        #endregion
    }
}
