namespace SOLNOTEC.SDK.Extension
{
    using Crestron.DeviceDrivers.EntityModel.Data;

    using System;

    /// <summary>
    /// A value of type <typeparamref name="T"/> within a range, shared by the slider and the raise/lower control: its
    /// value, range, label and format properties, its saved value, and the device's updates through <see cref="setValue"/>.
    /// </summary>
    public abstract class CPLLCSDKExtensionUIRange<T> : CPLLCSDKExtensionUIBase
    {
        public Action<T> onValueChanged;
        protected readonly string _info;
        protected T _min;
        protected T _max;
        protected T _step;

        #region Constructor

        /// <param name="info">Units shown with the value.</param>
        protected CPLLCSDKExtensionUIRange(ICPLLCOwner owner, string type, int id, string info, string prefix)
        {
            this.setOwner(owner);
            this.setSettings(owner?.Settings);
            this.setCoverType(owner?.Settings?.coverType);
            this.setType(type);
            this.setId(id);
            this._info = info;
            this.Prefix = prefix;
        }

        #endregion

        #region Values

        /// <summary>Text shown with the control (default: the type).</summary>
        public string Label { get; set; }

        public T Value { get; protected set; }

        protected string prValue => this.solnotecName + ".value";

        protected string prRange => this.solnotecName + ".range";

        protected string prLabel => this.solnotecName + ".label";

        protected string prFormat => this.solnotecName + ".format";

        protected string svValue => $"${this.Prefix.ToUpper()}%{this.solnotecName}$";

        protected string label => this.Label ?? this.getType();

        /// <summary>Format text shown with the value.</summary>
        protected virtual string format => this._info ?? string.Empty;

        /// <summary>Stores the range and shows it.</summary>
        protected void storeRange(T min, T max, T step)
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

        protected DriverEntityValueRange range() => new DriverEntityValueRange(num(this._min), num(this._max), num(this._step));

        protected T clamp(T value) => num(this._max) > num(this._min) ? of(Math.Max(num(this._min), Math.Min(num(this._max), num(value)))) : value;

        protected static double num(T value) => Convert.ToDouble(value);

        protected static T of(double value) => (T)Convert.ChangeType(value, typeof(T));

        #endregion

        #region Lifecycle

        public override void Dispose()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Disposing");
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

        public override void initializeUI()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Initialize UI value {this.Value}");
            this.setProperty(this.prLabel, this.label);
            this.setProperty(this.prFormat, this.format);
            this.setProperty(this.prRange, this.range());
            this.setProperty(this.prValue, this.Value);
            this.setUIInitialized(true);
        }

        #endregion

        #region Handlers

        /// <summary>A value from the UI or a sequence action (runs only while active): shown, saved, then handed on.</summary>
        protected void handleValue(T value)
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
                this.changed();
            }
            this.onValueChanged?.Invoke(this.Value);
        }

        /// <summary>Called when a value from the UI changed the value.</summary>
        protected virtual void changed() { }

        #endregion
    }
}
