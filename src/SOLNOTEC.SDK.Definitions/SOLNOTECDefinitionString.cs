/*
 * Holds shared string constants for paired devices, their cover and fan texts, and icon and
 * cover-type enums. Two static classes named SOLNOTECDefinitionString live in different
 * namespaces, so which one a name refers to depends on the namespace or using in effect. The
 * extension ToStringValue turns the icon, cover-type and definition-icon enum members into their
 * published strings.
 */
using System;

namespace SOLNOTEC.SDK.Definitions
{
    // The texts of the paired devices. setupStepId is the step they skip, isLicensed the light's licence property.
    public static class SOLNOTECCommon
    {
        /// <summary>
        /// Inside this namespace the unqualified name resolves to the class further down in this
        /// same namespace, so the value is "SetupPage". It does not resolve to the cover-text class
        /// with the same name.
        /// </summary>
        public const string setupStepId = SOLNOTECDefinitionString.platformConfigurationStepId;
        public const string isLicensed = "LicenseState";

        /// <summary>
        /// Bracketed tags that begin log lines of each paired device type.
        /// </summary>
        public const string fireplacePaired = "[CPLLCSDKPairedFirePlace]";
        public const string thermostatPaired = "[CPLLCSDKPairedHVAC]";
        public const string thermostatPairedOverview = "[CPLLCSDKPairedHVACOverview]";
        public const string inputBooleanPaired = "[CPLLCSDKPairedInputBoolean]";
        public const string lightPaired = "[CPLLCSDKPairedLight]";
        public const string lockPaired = "[CPLLCSDKPairedLock]";
        public const string deviceListRelays = "[CPLLCSDKPairedListRelays]";

        public const string onOff = "onOff";
        public const string fireplaceType = "Fireplace";
        public const string inputType = "Input";
        public const string fireplaceTitle = "Fireplace";
        public const string booleanTitle = "Input";
        /// <summary>
        /// The open and close texts differ in form: "triangleClosed" is an icon-style id, while
        /// "Open" is a plain word.
        /// </summary>
        public const string close = "triangleClosed";
        public const string open = "Open";
        public const string hide = "Hide";
        public const string off = "off";
        public const string on = "on";
        public const string activate = "powerOn";
        public const string deactivate = "powerOff";
        public const string home = "home";
    }

    // The step the paired devices skip (the platform's own setup page).
    public static class SOLNOTECDefinitionString
    {
        public const string platformConfigurationStepId = "SetupPage";
    }
}

namespace SOLNOTEC.Definitions
{
    // The cover and fan texts of the paired devices.
    public static class SOLNOTECDefinitionString
    {
        public const string coverTextClose = "Close";
        public const string coverTextOpen = "Open";
        public const string coverTextStop = "Stop";
        public const string uiClose = "close";
        public const string uiCloseFeedback = "close";
        public const string uiClosing = "Closing";
        public const string uiStop = "stop";
        public const string uiOpening = "Opening";
        public const string uiOpen = "open";
        public const string uiOpenFeedback = "open";
        public const string autoMins = "minutes";
        public const string autoSecs = "seconds";
        public const string fanOff = "off";
        public const string fanOn = "on";
    }
}

namespace SOLNOTEC.Helpers
{
    /// <summary>
    /// Underscored member names; ToStringValue gives each one its published icon id.
    /// </summary>
    public enum SOLNOTECUiIcon { shade_close, shade_open, shade_stop, curtain_close, curtain_open, fan_close, fan_open }

    public enum SOLNOTECUicoverType { cover, curtain, fan }

    public enum SOLNOTECDefinitionIcon { Info, Glyph }

    /// <summary>
    /// The extension takes any Enum. Values are matched by their type as well as their number, so a
    /// member of another enum with the same number does not match.
    /// </summary>
    public static class SOLNOTECHelpers
    {
        // The icon id or device-type noun of each member.
        public static string ToStringValue(this Enum value) => value switch
        {
            SOLNOTECUiIcon.shade_close => "shadeClosed",
            SOLNOTECUiIcon.shade_open => "shadeOpen",
            SOLNOTECUiIcon.shade_stop => "syncGrey",
            SOLNOTECUiIcon.curtain_close => "curtainClosed",
            SOLNOTECUiIcon.curtain_open => "curtainOpen",
            SOLNOTECUiIcon.fan_close => "fanOff",
            SOLNOTECUiIcon.fan_open => "fanOn",
            SOLNOTECUicoverType.cover => "Shade",
            SOLNOTECUicoverType.curtain => "Curtain",
            SOLNOTECUicoverType.fan => "Fan",
            SOLNOTECDefinitionIcon.Info => "info",
            SOLNOTECDefinitionIcon.Glyph => "glyph",
            _ => value.ToString()
        };
    }
}
