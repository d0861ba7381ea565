/*
 * Builds the markup of the UI description as plain strings: the document header and footer, pages,
 * groups, home tiles and single elements, plus the button descriptions for open, close and stop.
 * Elements are assembled by concatenation: uiBeginOfLine opens an indented tag, uiAttribute and
 * its wrappers append name="value" pairs, and uiEndofLine closes the tag with a line break. Values
 * written as {{property}} bind an attribute to a device property, and markers such as {{NAV}},
 * {{INPUT}} and {{SUBTITLE}} stay in the text as written.
 */
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Extension
{
    public static class CPLLCSDKUIX
    {
        /// <summary>
        /// Line break appended after each element and header line.
        /// </summary>
        public const string cEOL = "\r\n";

        public static string uiRemoveSpaces(string input) => input.Replace(" ", string.Empty);

        /// <summary>
        /// Removes one trailing lowercase s only, so "Blinds" gives "Blind" and "Blind" is
        /// unchanged; null input throws.
        /// </summary>
        public static string uiSingular(string input) => input.EndsWith("s") ? input.Substring(0, input.Length - 1) : input;

        /// <summary>
        /// Wraps a property name as a binding, turning "x.value" into "{{x.value}}".
        /// </summary>
        public static string bind(string property) => "{{" + property + "}}";

        public static string translate(string key) => "translate:" + key;

        public static string fixedName(string name) => "name:" + name;

        public static string fixedBool(bool value) => value ? "value:true" : "value:false";

        public static string variable(string name) => "name:" + name;

        public static string command(string name) => @"command:\pages\command(@,""" + name;

        public static string navigate(string target)
        {
            // Null or empty input is returned as it is, and uiAttribute later drops it. {{LABEL}}
            // exactly, or text that already starts with {{NAV}} or \page, is also kept, so
            // applying this twice adds the prefix only once; "Setup" becomes "{{NAV}}Setup".
            if (string.IsNullOrEmpty(target)) return target;
            if (target == @"{{LABEL}}" || target.StartsWith(@"{{NAV}}") || target.StartsWith(@"\page"))
                return target;
            return @"{{NAV}}" + target;
        }

        /// <summary>
        /// Writes the opening of the configuration document: schema attributes, empty devices and
        /// unit elements, and an interface element with IsHome and IsRoom taken from the flags. A
        /// fixed block of interface attributes follows and ends the open tag.
        /// </summary>
        public static string uiHeader(bool home = false, bool room = true)
        {
            string h = fixedBool(home), r = fixedBool(room);
            return "<configuration>"
                + string.Format(@"<attributes{0}schema=""1.0.0.0""{1}/>", " ", cEOL)
                + string.Format(@"<devices{0}/>{1}", " ", cEOL)
                + string.Format(@"<unit{0}/>{1}", " ", cEOL)
                + string.Format(@"<interface{0}IsHome=""{1}""{0}IsRoom=""{2}""{3}", " ", h, r, cEOL)
                + string.Format(@"{0}backgroundColour=""dark""{1}name=""LinkIT UI Code Builder""{1}pin=""value:true""{1}class=""RC_10_Contemporary_In_Wall""{1}ipAddress=""0.0.0.0""{1}ipId=""03""{1}port=""1234""{1}filterIp=""""{1}isMetric=""value:true""{1}isHostVersionOK=""value:true""{1}highlightPage=""House""{1}isOEM=""false""{1}isTesting=""value:false""{1}locale=""""{1}defaultSecurityCode=""1234""{1}securityEnabled=""value:true"">{1}", " ", cEOL);
        }

        public static string uiHeader(bool home = false, bool room = true, bool click = false, bool tile = false, bool pin = false)
        {
            // Home or pin forces both click and tile off, and tile survives only together with
            // click.
            if (home || pin) { click = false; tile = false; }
            if (!click && tile) tile = false;
            string h = fixedBool(home), r = fixedBool(room);
            // After these rules, t is "value:false" unless tile is set, when it is empty, and c is
            // "value:true" only with click. Both are written as they are, even when empty. For
            // example, with click and tile set and home and pin not, the output has
            // isAnalogClick="value:true" and isAnalogTile="".
            string t = !tile ? "value:false" : string.Empty;
            if (!tile && !click) t = "value:false";
            string c = !click ? string.Empty : "value:true";
            return "<configuration>"
                + string.Format(@"<attributes{0}schema=""1.0.0.0""{1}/>", " ", cEOL)
                + string.Format(@"<devices{0}/>{1}", " ", cEOL)
                + string.Format(@"<interface{0}isAnalogClick=""{2}""{0}isAnalogClickLocked=""{2}""{0}isAnalogTile=""{1}""{3}", " ", t, c, cEOL)
                + string.Format(@"{0}IsHome=""{1}""{0}IsRoom=""{2}""{3}", " ", h, r, cEOL)
                + string.Format(@"{0}backgroundColour=""dark""{1}name=""LinkIT UI Code Builder""{1}pin=""value:true""{1}class=""RC_10_Contemporary_In_Wall""{1}ipAddress=""0.0.0.0""{1}ipId=""03""{1}port=""1234""{1}filterIp=""""{1}isMetric=""value:true""{1}isHostVersionOK=""value:true""{1}highlightPage=""House""{1}isOEM=""false""{1}isTesting=""value:false""{1}locale=""""{1}defaultSecurityCode=""1234""{1}securityEnabled=""value:true"">{1}", " ", cEOL);
        }

        /// <summary>
        /// Emits one device element for a tile. A null or empty icon, text, action or navigation
        /// leaves its attribute out, while IsHome and IsRoom are always written.
        /// </summary>
        public static string uiTile(bool home, bool room, string icon, string status = null, string action = null, string navigation = null, string secondaryIcon = null, string altIconText = null, int indent = 3)
        {
            return uiBeginOfLine("device", indent)
                + uiAttribute("altIcon", icon)
                + uiAttribute("altIconText", altIconText)
                + uiAttribute("status", status)
                + uiAttribute("clickAction", string.IsNullOrEmpty(action)?null:command(action))
                + uiAttribute("navigate", navigate(navigation))
                + uiAttribute("secondaryIcon", secondaryIcon)
                + uiAttribute("IsHome", fixedBool(home))
                + uiAttribute("IsRoom", fixedBool(room))
                + uiEndofLine();
        }

        public static string uiPageBegin(string page, bool isDefault = false)
        {
            return string.Format(@"<page{0}{1}{0}IsDefault=""{2}"">{3}", " ", page, fixedBool(isDefault), cEOL)
                + string.Format(@"<attributes{0}schema=""1.0.0.0""{1}/>", " ", cEOL);
        }

        public static string uiPageSubTitle(string page) => page + "{{SUBTITLE}}";

        /// <summary>
        /// The page name is followed directly by the {{INPUT}} marker, the title, and a subtitle
        /// made from the page name plus {{SUBTITLE}}. Input parameters, when given, sit between two
        /// more {{INPUT}} markers.
        /// </summary>
        public static string uiPageBegin(string page, string title, string inputParameters = null)
        {
            return string.Format(@"<page{0}{1}", " ", page)
                + "{{INPUT}} title=\"" + title + "\" subtitle=\"" + uiPageSubTitle(page) + "\" left=\"\" right=\"\""
                + (string.IsNullOrEmpty(inputParameters) ? string.Empty : "{{INPUT}}" + inputParameters + "{{INPUT}}")
                + ">"
                + string.Format(@"<attributes{0}schema=""1.0.0.0""{1}/>", " ", cEOL);
        }

        public static string uiPageEnd()
        {
            return string.Format(@"</page{0}>{1}", " ", cEOL)
                + string.Format(@"<endsWith{0}version=""1.0.0.0""/>{1}", " ", cEOL);
        }

        /// <summary>
        /// Alert wrappers, which uiFooter uses at their default indent of 3.
        /// </summary>
        public static string uiAlertsBegin(int indent = 3) => new string(' ', indent) + @"<alerts>";
        public static string uiAlertsEnd(int indent = 3) => new string(' ', indent) + @"</alerts>";

        /// <summary>
        /// Without alerts the document gets an endsWith element; with alerts, they are wrapped in
        /// the alerts element instead. The configuration element is closed either way.
        /// </summary>
        public static string uiFooter(string alerts = "")
        {
            return string.Format(@"<room{0}/>{1}", " ", cEOL)
                + (string.IsNullOrEmpty(alerts) ? string.Format(@"<endsWith{0}/>{1}", " ", cEOL) : uiAlertsBegin() + alerts + uiAlertsEnd())
                + @"</configuration>";
        }

        public static string uiControlGroupBegin(int indent = 12) => new string(' ', indent) + @"<group>";

        /// <summary>
        /// With a visible property, the group tag gets a visible binding, so the whole group shows
        /// or hides with that property.
        /// </summary>
        public static string uiControlGroupBegin(string visible, int indent = 12) => new string(' ', indent) + @"<group" + uiVisible(visible) + ">";

        public static string uiButtonGroupBegin(int indent = 15) => new string(' ', indent) + @"<inlinegroup>";

        public static string uiButtonGroupBegin(string visible, int indent = 15) => new string(' ', indent) + @"<inlinegroup" + uiVisible(visible) + ">";

        public static string uiButtonGroupEnd(int indent = 15) => new string(' ', indent) + @"</inlinegroup>";

        public static string uiControlGroupEnd(int indent = 12) => new string(' ', indent) + @"</group>";

        /// <summary>
        /// Opens a tag after indent spaces and leaves it open for attributes, ending in a space:
        /// ("slider", 3) gives "   &lt;slider ".
        /// </summary>
        public static string uiBeginOfLine(string element, int indent) => string.Format(@"{0}<{1} ", new string(' ', indent), element);

        public static string uiBeginOfLine(int indent) => new string(' ', indent);

        public static string uiNewLine(int indent) => cEOL + new string(' ', indent);

        /// <summary>
        /// With close set to false, the line ends without self-closing, for an element that has
        /// children and is later closed by uiEndElement.
        /// </summary>
        public static string uiEndofLine(bool close = true) => (close ? @"/>" : string.Empty) + cEOL;

        public static string uiEndElement(string element, int indent) => new string(' ', indent) + @"</" + element + ">";

        public static string uiAttribute(string name, string value)
        {
            // A null or empty value drops the whole attribute. Otherwise the attribute ends with a
            // space so the next one can follow directly. Wrappers built on bind always pass this
            // check, because the braces make the value non-empty.
            if (string.IsNullOrEmpty(value)) return string.Empty;
            return name + @"=""" + value + @""" ";
        }

        public static string uiBound(string name, string property) => uiAttribute(name, bind(property));

        public static string uiCommand(string name, string command) => uiAttribute(name, CPLLCSDKUIX.command(command));

        public static string uiFixedBool(string name, bool value) => uiAttribute(name, fixedBool(value));

        /// <summary>
        /// Unlike uiAttribute, this is always written, even for an empty id.
        /// </summary>
        public static string uiId(string id) => @"id=""" + id + @""" ";

        public static string uiIcon(string property) => uiBound("altIcon", property);

        public static string uiStatus(string property) => uiBound("status", property);

        public static string uiStatusIcon(string property) => uiBound("secondaryIcon", property);

        public static string uiLabel(string property) => uiBound("text", property);

        public static string uiSecondaryLabel(string property) => uiBound("secondaryText", property);

        public static string uiValue(string property) => uiBound("value", property);

        public static string uiToggleValue(string property) => uiBound("checked", property);

        public static string uiSliderValue(string property) => uiBound("float", property);

        public static string uiTitle(string property) => uiBound("title", property);

        public static string uiLine1Label(string property) => uiBound("line1", property);

        public static string uiLine2Label(string property) => uiBound("line2", property);

        public static string uiLine3Label(string property) => uiBound("line3", property);

        public static string uiButtonLabel(string property) => uiBound("buttonText", property);

        public static string uiVisible(string property) => uiBound("visible", property);

        public static string uiEnabled(string property) => uiBound("enabled", property);

        public static string uiFormat(string property) => uiBound("format", property);

        public static string uiRadialValue(string property) => uiBound("radialValue", property);
        public static string uiGaugeFillColor(string property) => uiBound("gaugeFillColor", property);
        public static string uiErrorText(string property) => uiBound("errorText", property);

        public static string uiSource(string property) => uiBound("source", property);
        public static string uiMessageLabel(string property) => uiBound("messageLabel", property);
        public static string uiProceedButtonLabel(string property) => uiBound("proceedButtonLabel", property);
        public static string uiCancelButtonLabel(string property) => uiBound("cancelButtonLabel", property);

        public static string uiItemLabel(string subProperty) => uiAttribute("itemLabel", "property:" + subProperty + @"}}");

        public static string uiAction(string command) => uiCommand("clickAction", command);

        public static string uiButtonAction(string command) => uiCommand("deviceAction", command);

        public static string uiProceedAction(string command) => uiCommand("proceedAction", command);

        public static string uiButtonPressAction(string command) => uiCommand("buttonPressAction", command);

        public static string uiDNAVAction(string name, string command) => uiCommand(name, command);

        public static string uiNavigation(string target) => uiAttribute("navigate", navigate(target));

        public static string uiActionParameters(string parameters) => uiAttribute("parameters", parameters);

        public static string uiNavigationParameters(string parameters) => uiAttribute("NAV_PARMS", parameters);

        public static string uiInputParameters(string parameters) => uiAttribute("INPUT", parameters);

        public static string cleanIt(string input) => input.Replace("translate:", string.Empty);

        /// <summary>
        /// The open, close and stop buttons copy the icon and texts from the settings. cleanIt
        /// removes every "translate:" occurrence from the UI texts and throws on a null text.
        /// </summary>
        public static CPLLCSDKUIXButton openButton(CPLLCSDKDeviceSettings settings)
        {
            return new CPLLCSDKUIXButton()
            {
                icon = settings.iconOpen,
                text = settings.textOpen,
                uiText = cleanIt(settings.uiOpen),
                uiFeedback = cleanIt(settings.uiOpenFeedback),
                uiMoving = cleanIt(settings.uiClosing),
                active = settings.hasOpen
            };
        }

        public static CPLLCSDKUIXButton closeButton(CPLLCSDKDeviceSettings settings)
        {
            return new CPLLCSDKUIXButton()
            {
                icon = settings.iconClose,
                text = settings.textClose,
                uiText = cleanIt(settings.uiClose),
                uiFeedback = cleanIt(settings.uiCloseFeedback),
                uiMoving = cleanIt(settings.uiOpening),
                active = settings.hasClose
            };
        }

        /// <summary>
        /// Unlike open and close, whether stop is active comes from the device's hasStop, not from
        /// the settings, and its moving text is the stop text itself.
        /// </summary>
        public static CPLLCSDKUIXButton stopButton(SOLNOTECBaseDeviceOpenCloseStop device, CPLLCSDKDeviceSettings settings)
        {
            return new CPLLCSDKUIXButton()
            {
                icon = settings.iconStop,
                text = settings.textStop,
                uiText = cleanIt(settings.uiStop),
                uiFeedback = cleanIt(settings.uiStopFeedback),
                uiMoving = cleanIt(settings.uiStop),
                active = device.hasStop,
            };
        }
    }
}
