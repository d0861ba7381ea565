/*
 * Offers a device's screen-related configuration prompts, copies the answers back into its shared
 * settings object, and can push a dialog page and title into two lazily created properties.
 * establishAttributes declares entries under the settings' prompt flags, using the def* and
 * current values as defaults. retrieveAttributes later reads the same keys under the same flags,
 * so the two methods must run in that order and be changed together. An entry whose flag is off is
 * neither declared nor read, and the matching settings keep their values.
 */
namespace SOLNOTEC.SDK.Extension
{
    using SOLNOTEC.BaseClass;

    /// <summary>
    /// The device's screen configuration: the home/room, click, tile-only, icon and title prompts (selected by the
    /// settings' prompt flags, with their def* defaults), read back into the settings; and the sub page to show.
    /// </summary>
    public class CPLLCSDKExtensionUIScreen : CPLLCSDKExtensionUIBase
    {
        #region Constructor

        /// <param name="screenSize">The id of the control.</param>
        public CPLLCSDKExtensionUIScreen(ICPLLCOwner Core, SOLNOTECBaseDevice device, CPLLCSDKDeviceSettings settings, int screenSize)
        {
            this.setOwner(Core);
            this.setSettings(settings);
            // Null settings pass here, but establishAttributes and retrieveAttributes read the
            // settings without a null check, so both need non-null settings.
            this.setCoverType(settings?.coverType);
            this.setType("Screen");
            // The screenSize argument becomes this control's Id, which prefixes every console
            // line.
            this.setId(screenSize);
            this.Prefix = "scr";
        }

        #endregion

        #region Keys

        /// <summary>
        /// Namespaces every configuration key, so key("Home") gives "screenHome";
        /// establishAttributes and retrieveAttributes must use identical names.
        /// </summary>
        private string key(string name) => "screen" + name;

        private string prSubPage => this.solnotecName + ".subPage";

        private string prSubTitle => this.solnotecName + ".subTitle";

        #endregion

        #region Lifecycle

        public override void Dispose()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Disposing");
        }

        public override void establishAttributes()
        {
            CPLLCSDKDeviceSettings s = this.getSettings();
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Attributes screen {s.promptScreen} click {s.promptClick} tileOnly {s.promptTileOnly} icons {s.promptIcons}");
            CPLLCIO configuration = this.getOwner().Configuration;
            // Home and Room are declared with defHome and defRoom as defaults but are read back
            // into hasHome and hasRoom; the title defaults to the current uiTitle, which retrieval
            // then overwrites.
            if (s.promptScreen)
            {
                configuration.addBoolean(this.key("Home"), "Home", "Show on the home page", s.defHome, false, false);
                configuration.addBoolean(this.key("Room"), "Room", "Show in the room", s.defRoom, false, false);
                configuration.addString(this.key("Title"), "Title", "Title shown on the tile", s.uiTitle, false, false);
            }
            if (s.promptClick)
            {
                configuration.addBoolean(this.key("Click"), "Click", "Open the page when the tile is pressed", s.defClick, false, false);
            }
            if (s.promptTileOnly)
            {
                configuration.addBoolean(this.key("TileOnly"), "Tile Only", "Show the tile only", s.defTileOnly, false, false);
            }
            if (s.promptIcons)
            {
                configuration.addString(this.key("IconOpen"), "Open Icon", "Icon shown when open", s.iconOpen, false, false);
                configuration.addString(this.key("IconClose"), "Close Icon", "Icon shown when closed", s.iconClose, false, false);
            }
        }

        public override void retrieveAttributes()
        {
            CPLLCSDKDeviceSettings s = this.getSettings();
            CPLLCIO configuration = this.getOwner().Configuration;
            // Each flag test mirrors one in establishAttributes, so only declared keys are read;
            // with promptIcons false, for example, iconOpen and iconClose keep whatever the
            // settings held.
            if (s.promptScreen)
            {
                s.hasHome = configuration.getBool(this.key("Home"));
                s.hasRoom = configuration.getBool(this.key("Room"));
                s.uiTitle = configuration.getString(this.key("Title"));
            }
            if (s.promptClick)
            {
                s.hasClick = configuration.getBool(this.key("Click"));
            }
            if (s.promptTileOnly)
            {
                s.hasTileOnly = configuration.getBool(this.key("TileOnly"));
            }
            if (s.promptIcons)
            {
                s.iconOpen = configuration.getString(this.key("IconOpen"));
                s.iconClose = configuration.getString(this.key("IconClose"));
            }
            onConsole?.Invoke($"{this.Id} {this.getType()} Retrieve Attributes home {s.hasHome} room {s.hasRoom} click {s.hasClick} tileOnly {s.hasTileOnly} title {s.uiTitle}");
        }

        #endregion

        #region Sub page

        /// <summary>Shows the dialog page <paramref name="dialogName"/> with its title: the host navigates to the page in the sub-page property.</summary>
        public void showSubPage(string dialogName, string title)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Show sub page {dialogName} '{title}'");
            // The properties are created on the first call only, and the check looks at the page
            // property alone, so the title and page properties must always be added together as
            // here.
            if (!this.getOwner().Properties.ContainsKey(this.prSubPage))
            {
                this.addProperty<string>(this.prSubTitle);
                this.addProperty<string>(this.prSubPage);
            }
            // The title is written before the page, and the page value goes through navigate, so
            // "Setup" becomes "{{NAV}}Setup" while an already-prefixed target passes unchanged.
            this.setProperty(this.prSubTitle, title);
            this.setProperty(this.prSubPage, CPLLCSDKUIX.navigate(dialogName));
        }

        #endregion
    }
}
