namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A slider holding a value of type <typeparamref name="T"/> within a range; the UI (and an optional sequence action)
    /// sets it and calls <see cref="CPLLCSDKExtensionUIRange{T}.onValueChanged"/>, the device updates it through
    /// <see cref="CPLLCSDKExtensionUIRange{T}.setValue"/>.
    /// </summary>
    public class CPLLCSDKExtensionUISlider<T> : CPLLCSDKExtensionUIRange<T>
    {
        #region Constructor

        /// <param name="info">Units shown beside the value when no <see cref="Format"/> is given.</param>
        public CPLLCSDKExtensionUISlider(ICPLLCOwner Core, string Name, int iSerialOffset, string info) : base(Core, Name, iSerialOffset, info, "sl")
        {
        }

        #endregion

        #region Values

        /// <summary>Format text shown with the value (default: the units).</summary>
        public string Format { get; set; }

        private string caValue => this.solnotecName + ".set";

        protected override string format => this.Format ?? base.format;

        public void setRange(T Min, T Max, T Increment)
        {
            this.storeRange(Min, Max, Increment);
        }

        #endregion

        #region Lifecycle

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

        #endregion
    }
}
