namespace SOLNOTEC.SDK.Extension
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Builds a dialog page from UI extensions: sections opened by <see cref="begin"/> take extensions through
    /// <see cref="add"/> and are laid out by <see cref="end"/>; <see cref="build"/> writes the page markup to the entity
    /// property named <see cref="Page.DialogName"/>, the name a screen shows it by.
    /// </summary>
    public class CPLLCSDKUIXBuilder
    {
        /// <summary>How the page is shown.</summary>
        public enum Notification
        {
            OVERLAY,
        }

        /// <summary>A built page.</summary>
        public class Page
        {
            public string DialogName { get; set; }

            public string Markup { get; set; }
        }

        private readonly ICPLLCOwner _owner;
        private readonly string _title;
        private readonly bool _useGroup;
        private readonly List<CPLLCSDKExtensionUIBase> _section = new List<CPLLCSDKExtensionUIBase>();
        private string _content = string.Empty;
        private int _columns = 1;
        private int _limit = -1;
        private int _indent = 12;

        #region Constructor

        /// <param name="name">Dialog name (default: from the title).</param>
        /// <param name="index">Appended to the dialog name when not negative.</param>
        /// <param name="useGroup">Wrap each section in a control group.</param>
        public CPLLCSDKUIXBuilder(ICPLLCOwner owner, string title, string name = null, int index = -1, bool useGroup = false)
        {
            this._owner = owner;
            this._title = title ?? string.Empty;
            this._useGroup = useGroup;
            this.uiPage = new Page { DialogName = CPLLCSDKUIX.uiRemoveSpaces(name ?? "dlg" + this._title) + (index >= 0 ? index.ToString() : string.Empty) };
        }

        #endregion

        #region Members

        public Page uiPage { get; }

        /// <summary>Opens a section: <paramref name="columns"/> extensions per row, at most <paramref name="limit"/> of them
        /// (-1: no limit), at indent level <paramref name="level"/>.</summary>
        public void begin(int columns, int limit, int level)
        {
            this._section.Clear();
            this._columns = Math.Max(1, columns);
            this._limit = limit;
            this._indent = 12 * Math.Max(1, level);
        }

        public void add(CPLLCSDKExtensionUIBase ext)
        {
            if (ext != null && (this._limit < 0 || this._section.Count < this._limit))
            {
                this._section.Add(ext);
            }
        }

        /// <summary>Lays out the open section: rows of several extensions go in an inline group.</summary>
        public void end()
        {
            int inner = this._useGroup ? this._indent + 3 : this._indent;
            string rows = string.Empty;
            for (int i = 0; i < this._section.Count; i += this._columns)
            {
                List<CPLLCSDKExtensionUIBase> row = this._section.Skip(i).Take(this._columns).ToList();
                rows += row.Count == 1
                    ? row[0].createUI(inner)
                    : CPLLCSDKUIX.uiButtonGroupBegin(inner) + string.Concat(row.Select(e => e.createUI(inner + 3))) + CPLLCSDKUIX.uiButtonGroupEnd(inner);
            }
            this._content += this._useGroup ? CPLLCSDKUIX.uiControlGroupBegin(this._indent) + rows + CPLLCSDKUIX.uiControlGroupEnd(this._indent) : rows;
            this._section.Clear();
        }

        /// <summary>Writes the page markup to the entity property named after the dialog.</summary>
        public void build(Notification kind)
        {
            this.uiPage.Markup = CPLLCSDKUIX.uiPageBegin(this.uiPage.DialogName, this._title, CPLLCSDKUIX.uiAttribute("notification", kind.ToString().ToLowerInvariant()))
                + this._content
                + CPLLCSDKUIX.uiPageEnd();
            this._owner.Properties[this.uiPage.DialogName] = new SOLNOTECProperty<string>(this._owner, this.uiPage.DialogName) { Value = this.uiPage.Markup };
        }

        #endregion
    }
}
