/*
 * Adds configuration items for the optional device prompts and copies the answers back into the
 * settings and the device. Each prompt flag in the settings selects one item. establishAttributes
 * declares the item with a def* or current value as its default, and retrieveAttributes reads it
 * back under the same key built by key, so the two methods must stay in step. Items tied to the
 * device are added only when the device fits: the stop item needs an open-close-stop device, and
 * polling needs any device. Force flags in the settings win over the answers read back.
 */
namespace SOLNOTEC.SDK.Extension
{
    using SOLNOTEC.BaseClass;

    /// <summary>
    /// The optional device prompts selected by the settings' prompt flags (feedback only, fields, auto time and unit,
    /// stop, polling and, when asked, the icons), with their def* defaults, read back into the settings and the device.
    /// </summary>
    public class CPLLCSDKExtensionUIPrompts : CPLLCSDKExtensionUIBase
    {
        /// <summary>
        /// May be null, in which case the polling item is skipped.
        /// </summary>
        private readonly SOLNOTECBaseDevice _device;
        /// <summary>
        /// Icons are prompted only when this is true and the settings also ask for them.
        /// </summary>
        private readonly bool _icons;

        #region Constructor

        /// <param name="icons">Also prompt for the icons (false where the screen extension does).</param>
        public CPLLCSDKExtensionUIPrompts(ICPLLCOwner owner, SOLNOTECBaseDevice device, CPLLCSDKDeviceSettings settings, int id, bool icons)
        {
            this.setOwner(owner);
            this.setSettings(settings);
            this.setCoverType(settings?.coverType);
            this.setType("Prompts");
            this.setId(id);
            this.Prefix = "prm";
            this._device = device;
            this._icons = icons;
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Builds the configuration key, so "Auto" gives "promptAuto".
        /// </summary>
        private string key(string name) => "prompt" + name;

        public override void Dispose()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Disposing");
        }

        public override void establishAttributes()
        {
            CPLLCSDKDeviceSettings s = this.getSettings();
            CPLLCIO configuration = this.getOwner().Configuration;
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Attributes feedback {s.promptFeedback} fields {s.promptFields} auto {s.promptAuto} stop {s.promptStop} polling {s.promptPolling} icons {this._icons && s.promptIcons}");
            if (s.promptFeedback)
            {
                configuration.addBoolean(this.key("Feedback"), "Feedback Only", "Show only the state the device reports", s.defFeedback, false, false);
            }
            if (s.promptFields)
            {
                // The current hasFields value serves as the default.
                configuration.addBoolean(this.key("Fields"), "Fields", "Show the detail fields", s.hasFields, false, false);
            }
            if (s.promptAuto)
            {
                // The default is stored as text: "30" gives 30, and text that does not parse gives
                // 0. The item is bounded by the settings' min and max.
                configuration.addNumber(this.key("Auto"), "Auto", "Time before the automatic return, 0 for never", long.TryParse(s.defAuto, out long auto) ? auto : 0, s.min, s.max, false, false);
            }
            if (s.promptAutoSeconds)
            {
                // The list holds the two unit labels, and the default is the seconds label when
                // hasAutoSeconds is set, else the minutes label.
                configuration.addList(this.key("AutoUnit"), "Auto Unit", "Unit of the auto time", s.hasAutoSeconds ? s.uiAutoSeconds : s.uiAutoMinutes, new[] { s.uiAutoMinutes, s.uiAutoSeconds }, false);
            }
            if (s.promptStop && this._device is SOLNOTECBaseDeviceOpenCloseStop)
            {
                configuration.addBoolean(this.key("Stop"), "Stop", "Show the stop button", s.defStop, false, false);
            }
            if (s.promptPolling && this._device != null)
            {
                configuration.addPolling(this._device);
            }
            if (this._icons && s.promptIcons)
            {
                configuration.addString(this.key("IconOpen"), "Open Icon", "Icon shown when open", s.iconOpen, false, false);
                configuration.addString(this.key("IconClose"), "Close Icon", "Icon shown when closed", s.iconClose, false, false);
            }
        }

        public override void retrieveAttributes()
        {
            CPLLCSDKDeviceSettings s = this.getSettings();
            CPLLCIO configuration = this.getOwner().Configuration;
            if (s.promptFeedback)
            {
                // With forceFeedback set, feedback-only is on whatever the answer.
                s.useOnlyFeedback = s.forceFeedback || configuration.getBool(this.key("Feedback"));
            }
            if (s.promptFields)
            {
                s.hasFields = configuration.getBool(this.key("Fields"));
            }
            if (s.promptAuto)
            {
                s.autoClose = configuration.getLong(this.key("Auto"));
                // An auto time of 0 turns the automatic return off.
                s.hasAuto = s.autoClose > 0;
            }
            if (s.promptAutoSeconds)
            {
                // Any answer other than the seconds label, including a missing one, means minutes.
                s.hasAutoSeconds = configuration.getString(this.key("AutoUnit")) == s.uiAutoSeconds;
            }
            if (s.promptStop && this._device is SOLNOTECBaseDeviceOpenCloseStop stop)
            {
                // With forceStop set, the stop button shows whatever the answer.
                stop.hasStop = s.forceStop || configuration.getBool(this.key("Stop"));
            }
            if (s.promptPolling && this._device != null)
            {
                // This is read under the polling field key rather than a key built by key, and the
                // long is narrowed to int.
                this._device.pollingSeconds = (int)configuration.getLong(fieldKeys.ff_pollingSeconds);
            }
            if (this._icons && s.promptIcons)
            {
                s.iconOpen = configuration.getString(this.key("IconOpen"));
                s.iconClose = configuration.getString(this.key("IconClose"));
            }
            onConsole?.Invoke($"{this.Id} {this.getType()} Retrieve Attributes feedback {s.useOnlyFeedback} fields {s.hasFields} auto {s.autoClose} seconds {s.hasAutoSeconds}");
        }

        #endregion
    }
}
