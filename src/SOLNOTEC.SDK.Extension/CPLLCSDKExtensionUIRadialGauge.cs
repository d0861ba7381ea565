/*
 * Shows a read-only value as a radial gauge with three text lines. The value is clamped to the
 * bounds fixed at construction and pushed to one entity property, and the lines go to three more
 * properties. Both are also kept in fields, so initializeUI can push them again once the UI exists
 * and values set before then still show. createUI writes the bounds and size into the markup as
 * attributes.
 */
namespace SOLNOTEC.SDK.Extension
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A read-only radial gauge showing a value of type <typeparamref name="T"/> between fixed bounds, with three text lines.
    /// </summary>
    public class CPLLCSDKExtensionUIRadialGauge<T> : CPLLCSDKExtensionUIBase
    {
        private readonly T _min;
        private readonly T _max;
        private readonly int _size;
        /// <summary>
        /// Always three entries, matching the three line properties and labels.
        /// </summary>
        private readonly string[] _lines = { string.Empty, string.Empty, string.Empty };
        /// <summary>
        /// Starts at the minimum until setValue is called.
        /// </summary>
        private T _value;

        #region Constructor

        /// <param name="iSizeMultiple">Size of the gauge in UI grid units.</param>
        public CPLLCSDKExtensionUIRadialGauge(ICPLLCOwner Core, string Name, int iSerialOffset, T min, T max, int iSizeMultiple)
        {
            this.setOwner(Core);
            this.setType(Name);
            this.setId(iSerialOffset);
            this._min = min;
            this._max = max;
            this._size = iSizeMultiple;
            this._value = min;
            this.Prefix = "rg";
        }

        #endregion

        #region Values

        private string prValue => this.solnotecName + ".value";

        /// <summary>
        /// Numbered from 1, so prLine(1) is the first line, which is held in _lines[0].
        /// </summary>
        private string prLine(int line) => this.solnotecName + ".line" + line;

        /// <summary>Shows a value, held within the gauge's bounds.</summary>
        public void setValue(T value)
        {
            // Works in double so any numeric T can be compared: for min 0 and max 100, 130 becomes
            // 100 and -5 becomes 0.
            double v = Math.Max(Convert.ToDouble(this._min), Math.Min(Convert.ToDouble(this._max), Convert.ToDouble(value)));
            this._value = (T)Convert.ChangeType(v, typeof(T));
            this.setProperty(this.prValue, this._value);
        }

        public void setLines(string line1, string line2, string line3)
        {
            // Null lines become empty text.
            this._lines[0] = line1 ?? string.Empty;
            this._lines[1] = line2 ?? string.Empty;
            this._lines[2] = line3 ?? string.Empty;
            for (int i = 0; i < this._lines.Length; i++)
            {
                this.setProperty(this.prLine(i + 1), this._lines[i]);
            }
        }

        #endregion

        #region Lifecycle

        public override void Dispose()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Disposing");
        }

        public override void establishProperties()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Properties");
            this.addProperty<T>(this.prValue);
            for (int i = 1; i <= this._lines.Length; i++)
            {
                this.addProperty<string>(this.prLine(i));
            }
            base.establishProperties();
        }

        public override string createUI(int indent = 15)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Create UI indent {indent}");
            return CPLLCSDKUIX.uiBeginOfLine("radialgauge", indent)
                + CPLLCSDKUIX.uiId(this.Id)
                + CPLLCSDKUIX.uiAttribute("min", Convert.ToString(this._min, CultureInfo.InvariantCulture))
                + CPLLCSDKUIX.uiAttribute("max", Convert.ToString(this._max, CultureInfo.InvariantCulture))
                + CPLLCSDKUIX.uiAttribute("size", this._size.ToString())
                + CPLLCSDKUIX.uiRadialValue(this.prValue)
                + CPLLCSDKUIX.uiLine1Label(this.prLine(1))
                + CPLLCSDKUIX.uiLine2Label(this.prLine(2))
                + CPLLCSDKUIX.uiLine3Label(this.prLine(3))
                + this.uiCommon()
                + CPLLCSDKUIX.uiEndofLine();
        }

        public override void initializeUI()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Initialize UI value {this._value}");
            // Passes the stored values through the setters again so the properties hold them once
            // the UI is up.
            this.setValue(this._value);
            this.setLines(this._lines[0], this._lines[1], this._lines[2]);
            this.setUIInitialized(true);
        }

        #endregion
    }
}
