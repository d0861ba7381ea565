/*
 * Holds constant ids and log-text pieces for the platform, plus the tag that begins relay-list log
 * lines. The fileNameKey value is the same name as the debug flag file that the example host
 * writes and deletes.
 */
namespace SOLNOTEC.BaseClass
{
    // The platform's ids and log pieces (alias d).
    public static class SOLNOTECStringDefinitions
    {
        public const string platformRegistration = "root";
        public const string hvacOverviewID = "hvac_overview";
        public const string hvacOverviewName = "HVAC Overview";
        public const string fileNameKey = @"\debug";
        public const string fileNameKeyLegacy = "SOLNOTEC.Debug.flag";
        /// <summary>
        /// Separator placed between the parts of an error line.
        /// </summary>
        public const string err_split = " : ";
        public const string dqc_loggingEnabled = " debug logging enabled";
        public const string dqc_isEnabled = " debugging ";
        public const string ex_platformUpdate = "CPLLCSDKPlatform.onUpdate";
        public const string ex_platformSendSerial = "CPLLCSDKPlatform.sendSerial";
        public const string ex_platformExtension = "CPLLCSDKPlatformExtension constructor";
    }

    // The tag that begins the relay list's log lines.
    public static class SOLNOTECLibraryInfo
    {
        public const string Id = "[SOLNOTEC]";
    }
}
