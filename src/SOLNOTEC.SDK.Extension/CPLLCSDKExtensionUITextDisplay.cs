/*
 * Shows four strings, three lines and a status text, as one text element whose size attribute is
 * the constructor's size multiple. Each text is cached in a four-slot array and also written to
 * its own property, so initializeUI can send the texts again once the UI is built.
 */
namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A text block of three lines and an extra (status) text, <c>iSizeMultiple</c> units high.
    /// </summary>
    public class CPLLCSDKExtensionUITextDisplay : CPLLCSDKExtensionUIBase
    {
        /// <summary>
        /// There are four slots: indexes 0 to 2 hold the lines and 3 holds the extra text, and
        /// establishProperties sizes its loop from this length.
        /// </summary>
        private readonly string[] _lines = { string.Empty, string.Empty, string.Empty, string.Empty };
        private readonly int _size;

        #region Constructor

        public CPLLCSDKExtensionUITextDisplay(ICPLLCOwner Core, string Name, int iSerialOffset, int iSizeMultiple = 1)
        {
            this.setOwner(Core);
            this.setSettings(Core?.Settings);
            this.setType(Name);
            this.setId(iSerialOffset);
            this.Prefix = "txt";
            // The value is not validated and is written verbatim into the size attribute, so the
            // default 1 gives size="1".
            this._size = iSizeMultiple;
        }

        #endregion

        #region Values

        /// <summary>Property of line <paramref name="line"/> (0..2 the lines, 3 the extra text).</summary>
        private string prLine(int line) => this.solnotecName + ".line" + line;

        public void setText(string text1, string text2, string text3 = "", string extra = "")
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Set text '{text1}' '{text2}' '{text3}' '{extra}'");
            this.setLine(0, text1);
            this.setLine(1, text2);
            this.setLine(2, text3);
            this.setLine(3, extra);
        }

        /// <summary>Sets line <paramref name="line"/> (0-based; 3 is the extra text).</summary>
        public void setLine(int line, string text)
        {
            // Null becomes an empty string, so the cache never holds null; an index outside 0..3
            // throws IndexOutOfRangeException before any property is written.
            this._lines[line] = text ?? string.Empty;
            this.setProperty(this.prLine(line), this._lines[line]);
        }

        #endregion

        #region Lifecycle

        public override void establishProperties()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Properties");
            for (int i = 0; i < this._lines.Length; i++)
            {
                this.addProperty<string>(this.prLine(i));
            }
            base.establishProperties();
        }

        public override string createUI(int indent = 15)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Create UI indent {indent} size {this._size}");
            return CPLLCSDKUIX.uiBeginOfLine("text", indent)
                + CPLLCSDKUIX.uiId(this.Id)
                + CPLLCSDKUIX.uiAttribute("size", this._size.ToString())
                + CPLLCSDKUIX.uiLine1Label(this.prLine(0))
                + CPLLCSDKUIX.uiLine2Label(this.prLine(1))
                + CPLLCSDKUIX.uiLine3Label(this.prLine(2))
                + CPLLCSDKUIX.uiStatus(this.prLine(3))
                + this.uiCommon()
                + CPLLCSDKUIX.uiEndofLine();
        }

        public override void initializeUI()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Initialize UI");
            // Re-sends whatever texts are cached, or empty strings if none were set, into the
            // registered properties.
            this.setText(this._lines[0], this._lines[1], this._lines[2], this._lines[3]);
            this.setUIInitialized(true);
        }

        /// <summary>Shows the four texts; hidden unless <paramref name="visible"/>.</summary>
        public void updateUI(string l1, string l2, string l3, string l4, bool visible)
        {
            this.setText(l1, l2, l3, l4);
            // The element is always enabled; the caller chooses only its visibility.
            this.updateUI(visible, true);
        }

        #endregion
    }
}
