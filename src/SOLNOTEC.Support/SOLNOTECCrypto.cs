/*
 * Holds the fixed log and UI texts that the button and HVAC-overview adapters fetch by numeric id,
 * plus a fallback version string. ez looks an id up in a static dictionary built once for the
 * class. The small p class in SOLNOTEC.SDK forwards to ez, so callers there can write p.ez(n).
 * Several entries are format strings whose placeholders the callers fill. Others begin with a
 * space so they can be appended after a prefix.
 */
using System.Collections.Generic;

namespace SOLNOTEC.Support
{
    // The texts the button and HVAC-overview adapters fetch by number, p.ez(n). {n} = argument of a format string.
    public static class SOLNOTECCrypto
    {
        // The driver version shown when DeviceModelInfo.xml has none.
        public const string obf_plainTextPassword = "0.0.0";

        /// <summary>
        /// Uses the dictionary indexer, so an id missing from the table throws KeyNotFoundException
        /// instead of returning null or an empty string. Every id a caller passes must be listed
        /// below.
        /// </summary>
        public static string ez(int id) => texts[id];

        /// <summary>
        /// These shared prefixes make each adapter's log texts start with its name. Because they
        /// are const, an entry such as btn + "UI [" below is itself a constant string.
        /// </summary>
        private const string btn = "CPLLCSDKDeviceButton: ", hvac = "CPLLCSDKDeviceHVACOverview: ";

        /// <summary>
        /// Keys must be unique: a repeated key makes the initializer's Add throw when the class is
        /// first used, and then every ez call fails. Two ids may carry the same text, as the two
        /// LicenseState entries do. The {{ and }} entries are the escaped braces of .NET format
        /// strings and become a single brace after string.Format.
        /// </summary>
        private static readonly Dictionary<int, string> texts = new Dictionary<int, string>
        {
            // standard UI properties (created by the owner's establishPropertiesUI / establishPropertiesMain)
            { 51347056, "p_statusUI" },
            { 51347055, "p_statusTrouble" },
            { 51347238, "p_statusIcon" },
            { 51347223, "p_statusAlarm" },
            { 51347037, "p_statusOutput" },
            { 51347020, "p_statusMedium" },
            // licence flag the adapter creates; also the visible key of the main control group
            { 51339533, "LicenseState" },
            { 51347158, "LicenseState" },
            { 51347177, "main" },
            { 51346983, "SOLNOTEC_SDK_HIDDEN visible-false" },
            { 51346944, "Disabled" },
            { 51339589, "Services.Press" },
            { 51339273, "Button" },
            { 51332203, ", " },
            // button
            { 51339427, "CPLLCSDKDeviceButton" },
            { 51339385, btn },
            { 51339349, " constructor error" },
            { 51339420, " Link error" },
            { 51339478, " establishAttributes error" },
            { 51339570, " RetrieveAttributes" },
            { 51339537, " establishProperties" },
            { 51339626, " establishActions" },
            { 51347446, " action executed" },
            { 51339653, " establishEvents" },
            { 51339773, " triggerEvent" },
            { 51339728, " handleInitialization" },
            { 51339727, " enableDisableUI" },
            { 51347143, " uiDisabled" },
            { 51347257, " update" },
            { 51347380, " updateUI error" },
            { 51339665, " press error" },
            { 51347266, " feedback " },
            { 51347130, btn + "UI [" },
            { 51347112, "]" },
            { 51339336, "{0}: {1} Link (testing {2})" },
            { 51339402, "{0}: {1} establishAttributes (testing {2}, ui {3})" },
            { 51347091, "{0}: {1} uiEnabled (home {2}, room {3}, click {4}, tileOnly {5}, pin {6})" },
            { 51347207, "{0}: {1} updateUI (error {2}, initializing {3}, licensed {4}, enabled {5}, on {6})" },
            { 51347367, "{0}: {1} enable/disable changed ({2})" },
            { 51339696, "{0}: {1} pressed (device {2})" },
            // HVAC overview
            { 51315644, "CPLLCSDKDeviceHVACOverview" },
            { 51315469, "Thermostat" },
            { 51315576, "View" },
            { 51315558, "hvacPage{0}" },
            { 51315547, "hvacName{0}" },
            { 51322388, "{{" },
            { 51322396, "}}" },
            { 51322725, "1 Thermostat" },
            { 51322639, "{0} Thermostats" },
            { 51315615, hvac + "Link error" },
            { 51315685, hvac + "Link HVAC item " },
            { 51315662, hvac + "addDevice " },
            { 51314714, hvac + "addDevice error" },
            { 51314791, hvac + "establishAttributes" },
            { 51314874, hvac + "RetrieveAttributes" },
            { 51314830, hvac + "establishProperties" },
            { 51314991, hvac + "establishActions" },
            { 51315041, hvac + "establishEvents" },
            { 51315120, hvac + "handleInitialization" },
            { 51315172, hvac + "UI:" },
            { 51322372, hvac + "update " },
            { 51322479, hvac + "update" },
            { 51322551, hvac + "updateUIInitialize" },
            { 51322578, hvac + "updateUI error" },
            { 51315531, "{0}: Link (testing {1})" },
            { 51314885, "{0}: establishProperties item {1} ({2})" },
            { 51315078, "{0}: enableDisableUI ({1})" },
            { 51315147, "{0}: getUI (home {1}, room {2}, click {3}, pin {4})" },
            { 51322507, "{0}: updateUI (error {1}, initializing {2}, licensed {3})" },
            { 51322684, "{0}: updateButtonValues item {1} ({2})" },
            { 51322646, "{0}: updateCount ({1})" },
        };
    }
}

namespace SOLNOTEC.SDK
{
    // The adapters and the extension base (SOLNOTEC.SDK.*) call p.ez(n) without an alias: this forwards to SOLNOTECCrypto.
#pragma warning disable CS8981
    internal static class p
    {
        public static string ez(int id) => SOLNOTEC.Support.SOLNOTECCrypto.ez(id);
    }
}
