/*
 * Holds the platform's constant texts: entity ids, string.Format patterns whose {n} placeholders
 * take arguments in order, fixed fragments for building log lines, and user-facing validation
 * messages. The managed-devices id is the one the example host reads to list the paired shades.
 */
namespace SOLNOTEC.SDK.Definitions
{
    // The platform's texts (alias s). Entity ids first, then format strings ({n} = argument), pieces and messages.
    public static class CPLLCSDKStringDefinitions
    {
        public const string obfn_platformManagedDevices = "platform:managedDevices";
        /// <summary>
        /// Same value as obfn_platformManagedDevices. The example host passes it to
        /// GetPropertyValue to get the map of managed devices.
        /// </summary>
        public const string pf_ManagedDevices = obfn_platformManagedDevices;
        public const string obfn_hvacOverview = "HVAC Overview";

        /// <summary>
        /// Takes one argument at {0}; the other fmt_ patterns below take as many arguments as they
        /// have placeholders.
        /// </summary>
        public const string s_debuggingOn = "Platform: debugging {0}";
        public const string s_platformLicensing = "Platform: licensed {0}";
        public const string fmt_platformConfigAppliedAction = "Platform: configuration step {0}, action {1}";
        public const string fmt_platformExtension = "Platform: paired device {0} ({1})";
        public const string fmt_platformEndDevices = "Platform: {0} devices";
        public const string fmt_platformUpdatedDevices = "Platform: update (licensed {0}) {1}";
        /// <summary>
        /// Expects four arguments in this order: baud rate, data bits, stop bits, parity.
        /// </summary>
        public const string fmt_platformEstablishSerialLogger = "Platform: serial {0} baud, {1} data bits, {2} stop bits, parity {3}";
        public const string fmt_platformEstablishController = "Platform: configuration controller (transport {0})";
        public const string fmt_platformIsSerial = "Platform: serial step? action {0}, step {1}";
        public const string fmt_platformApplyErrors = "Platform: {0} configuration errors";
        public const string fmt_platformLicenseChanged = "Platform: licence changed, licensed {0}";
        public const string fmt_platformExtensionLicenseChanged = "Extension: licence changed, licensed {0}";

        /// <summary>
        /// Despite the fmt_ prefix, this has no placeholders. It is a fixed piece that other text
        /// is appended to.
        /// </summary>
        public const string fmt_platformHVAC_OV = "Platform: HVAC overview ";
        public const string s_platformDebug = "Platform: debug module ";
        public const string s_platformFilterDevice = "Platform: paired? ";
        public const string s_platformSetChannel = "Platform: serial channel ";
        public const string s_platformFor = ", was ";
        public const string s_platformSendPayload = "Platform: send ";
        /// <summary>
        /// On/off words for filling the {0} slots of the patterns above.
        /// </summary>
        public const string s_true = "on";
        public const string s_false = "off";
        /// <summary>
        /// Banner pieces. The On and Off endings are the two alternatives for stating the licence
        /// state.
        /// </summary>
        public const string s_platformBanner = "**** ";
        public const string s_platformBannerNL = " ****************";
        public const string s_platformBannerOn = " is licensed";
        public const string s_platformBannerOff = " is not licensed";

        public const string s_platformCheckDebuggingStatus = "Platform: checking the debug flags";
        public const string s_platformDisconnect = "Platform: disconnect";
        public const string s_platformDispose = "Platform: dispose";
        /// <summary>
        /// Fixed log lines, all beginning with "Platform:".
        /// </summary>
        public const string s_platformNoTransport = "Platform: no transport or channel, nothing sent";
        public const string s_platformInvalidIPAddress = "Platform: invalid IP address";
        public const string s_platformInvalidUserPass = "Platform: invalid user name or password";
        public const string s_platformInvalidToken = "Platform: invalid token";
        public const string s_platformInvalidURL = "Platform: invalid URL";

        /// <summary>
        /// User-facing prompts, unlike the "Platform:" log lines above.
        /// </summary>
        public const string s_apiIPAddress = "Enter a valid IP address.";
        public const string s_apiUserPass = "Enter a valid user name and password.";
        public const string s_apiToken = "Enter a valid token.";
        public const string s_apiURL = "Enter a valid URL.";
    }
}
