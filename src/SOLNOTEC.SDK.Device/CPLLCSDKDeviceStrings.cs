/*
 * Holds fixed literals naming the properties, actions, parameters and events the device adapters
 * use, along with UI labels and log and error text. No member has state or logic. Several literals
 * recur across tables: the licence flag, the p_status names and "main". A value that must match
 * elsewhere therefore has to be changed in every table that repeats it. Texts with {n} slots are
 * format strings. Texts that begin or end with a space are pieces that can be joined directly to
 * other text.
 */
namespace SOLNOTEC.SDK.Device
{
    // The device adapters' texts, one table per adapter. {n} = argument of a format string.
    // The standard UI property names (p_status*) and the licence flag (LicenseState) are the same in every table.

    // Lock (CPLLCSDKDeviceLock).
    public static class LockStrings
    {
        public const string functionName = "CPLLCSDKDeviceLock";
        /// <summary>
        /// Under this doorbell-named identifier it holds the licence-flag property name
        /// "LicenseState", the same value the other tables carry.
        /// </summary>
        public const string propertyNameDoorbell = "LicenseState";
        public const string propertyNameOverride = "Override";
        public const string propertyLockState = "LockState";
        public const string propertyAutoLockEnable = "AutoLockEnabled";
        public const string propertyPrivacyModeEnable = "PrivacyModeEnabled";
        public const string propertyManagePinCodes = "ManagePinCodes";
        public const string propertyNameLockEvent = "LastLockEvent";
        public const string propertyLockEventTypes = "LockEventTypes";
        /// <summary>
        /// Each ...Range constant here (auto-lock delay, wrong-PIN limit, volume) names a range
        /// property, and the constant after it names the separate value property. Swapping the two
        /// would address the wrong property.
        /// </summary>
        public const string propertyAutoLockDelay = "AutoLockDelayRange";
        public const string propertyAutoLockDelayValue = "AutoLockDelay";
        public const string propertyWrongPinCodeLimit = "WrongPinCodeLimitRange";
        public const string propertyWrongPinCodeDelayValue = "WrongPinCodeLimit";
        public const string propertyVolume = "VolumeRange";
        public const string propertyVolumeValue = "Volume";
        public const string actionNameLock = "LockAction";
        public const string actionNameUnlock = "UnlockAction";
        public const string actionSetAutoLockEnable = "SetAutoLockEnabledAction";
        public const string actionSetAutoLockDelayValue = "SetAutoLockDelayAction";
        public const string actionSetPrivacyModeEnable = "SetPrivacyModeEnabledAction";
        public const string actionSetWrongPinCodeLimitValue = "SetWrongPinCodeLimitAction";
        public const string actionSetVolumeValue = "SetVolumeAction";
        /// <summary>
        /// Parameter keys are all lower case, unlike the property and action names. String
        /// comparison in .NET is case-sensitive by default, so "Enabled" would be a different key.
        /// </summary>
        public const string parameterName = "enabled";
        public const string valueParameterName = "value";
        public const string pinCountParameterName = "limit";
        public const string volumeParameterName = "volume";
        public const string autoLockDelayUnits = "seconds";
        public const string eventNameDoorbell = "RequestToExitEvent";
        public const string eventNameOverride = "OverrideEvent";
        /// <summary>
        /// This carries the same text as propertyNameOverride, not eventNameOverride
        /// ("OverrideEvent"), even though the two identifiers differ only in word order.
        /// </summary>
        public const string overrideEventName = "Override";
    }

    // Light (CPLLCSDKDeviceLight). The functions are CommandFunction's published (camel-cased) names.
    public static class LightStrings
    {
        /// <summary>
        /// Every member of this table is a method, not a const. Its value is therefore not compiled
        /// into calling assemblies, and it cannot be used where C# requires a constant, such as a
        /// switch case label or an attribute argument.
        /// </summary>
        public static string LogPrefix() => "[CPLLCSDKDeviceLight] ";
        /// <summary>
        /// This is a one-slot format: string.Format(LicensedFormat(), true) gives "licensed:True".
        /// </summary>
        public static string LicensedFormat() => "licensed:{0}";
        public static string PollingStep() => "Light Polling";
        public static string LicensedProperty() => "LicenseState";
        public static string AvailableProperty() => "IsAvailable";
        public static string IsOnProperty() => "IsOn";
        public static string VariantProperty() => "TypeVariant";
        public static string IntensityProperty() => "Intensity";
        public static string HueProperty() => "Hue";
        public static string SaturationProperty() => "Saturation";
        public static string IntensityRangeProperty() => "IntensityRange";
        public static string HueRangeProperty() => "HueRange";
        public static string SaturationRangeProperty() => "SaturationRange";
        public static string IntensityTransitionProperty() => "IntensityTransition";
        public static string HueTransitionProperty() => "HueTransition";
        public static string SaturationTransitionProperty() => "SaturationTransition";
        public static string CctProperty() => "Cct";
        public static string ColorCctProperty() => "ColorCct";
        public static string CctRangeProperty() => "CctRange";
        public static string ColorCctRangeProperty() => "ColorCctRange";
        public static string SetIntensityAction() => "SetIntensityAction";
        public static string IntensityUpAction() => "IntensityUpAction";
        public static string IntensityDownAction() => "IntensityDownAction";
        /// <summary>
        /// The power actions use a dotted "Services." name rather than the "...Action" suffix the
        /// other actions carry.
        /// </summary>
        public static string PowerOnAction() => "Services.On";
        public static string PowerOffAction() => "Services.Off";
        public static string SetCctAction() => "SetCctAction";
        public static string ColorSetCctAction() => "SetColorCctAction";
        public static string CctUpAction() => "CctUpAction";
        public static string ColorCctUpAction() => "ColorCctUpAction";
        public static string CctDownAction() => "CctDownAction";
        public static string ColorCctDownAction() => "ColorCctDownAction";
        public static string ValueParameter() => "value";
        public static string TransitionParameter() => "transition";
        public static string FunctionParameter() => "function";
        public static string HueParameter() => "hue";
        public static string SaturationParameter() => "saturation";
        public static string IntensityParameter() => "intensity";
        /// <summary>
        /// This capitalised label pairs with the lower-case "function" key above. The step, ramp
        /// and stop methods below return the lower-case values for that key.
        /// </summary>
        public static string FunctionParameterLabel() => "Function";
        public static string TemperatureUnit() => "kelvin";
        public static string TransitionUnit() => "milliseconds";
        public static string StepFunction() => "step";
        public static string RampFunction() => "ramp";
        public static string StopFunction() => "stop";
    }

    // Mount (CPLLCSDKDeviceMount). In the formats {0} is txtLabelErrorDeviceConsole and {1} the device name.
    public static class CPLLCSDKDriverResources
    {
        public const string txtLabelStop = "Stop";
        public const string txtLabelHome = "Home";
        public const string txtLabelElevation = "Elevation";
        public const string txtLabelAzimut = "Azimuth";
        /// <summary>
        /// This takes one argument, the preset number: with 3 it reads "Preset 3", and
        /// txtLabelPresetSave gives "Save 3".
        /// </summary>
        public const string txtLabelPreset = "Preset {0}";
        public const string txtLabelPresetSave = "Save {0}";
        public const string txtLabelPageMain = "main";
        public const string txtLabelPageGroupMain = "LicenseState";
        public const string txtLabelMsgError = "Disabled";
        /// <summary>
        /// Unlike the log formats below, {0} here is the elevation and {1} the azimuth. For
        /// example, 30 and 180 give "Elevation 30, Azimuth 180".
        /// </summary>
        public const string txtLabelPositionCurrent = "Elevation {0}, Azimuth {1}";
        public const string txtLabelErrorNotAvailableNotLicensed = "Not available or not licensed";
        public const string filenameiTouchEnableDisable = "Mount";
        public const string filenameiTouchDNAV = "Mount Jog";
        public const string filenameuxStop = "stop";
        public const string filenameuxHome = "home";
        public const string guidPropertyLicensed = "LicenseState";
        /// <summary>
        /// The six p_status values in this table match those in _TilePropertyNames one for one:
        /// uiValue to UI_VIEW, uiNotification to UI_VIEW_POPUP, and so on down to uiIconCenter and
        /// UI_WARNING_POPUP. Changing one table alone makes them differ.
        /// </summary>
        public const string guidPropertyuiValue = "p_statusUI";
        public const string guidPropertyuiNotification = "p_statusTrouble";
        public const string guidPropertyuiStatusIconsValueClose = "p_statusIcon";
        public const string guidPropertyuiTitle = "p_statusAlarm";
        public const string guidPropertyuiStatusIconsValueIconCenter = "p_statusOutput";
        public const string guidPropertyuiIconCenter = "p_statusMedium";
        public const string txtLabelErrorDeviceConsole = "CPLLCSDKDeviceMount";
        public const string txtLabelErrorInitialize = "CPLLCSDKDeviceMount: ";
        /// <summary>
        /// Each of these suffix pieces begins with a space, so appending one directly to preceding
        /// text keeps a word gap.
        /// </summary>
        public const string txtLabelErrorEstablishingBase = " constructor error";
        public const string txtLabelErrorLinking = " Link error";
        public const string txtLabelErrorEstablishingAttributes = " establishAttributes error";
        public const string txtLabelErrorRetrieveAttributes = " RetrieveAttributes";
        public const string txtLabelErrorProperties = " establishProperties";
        public const string txtLabelErrorActions = " establishActions";
        public const string txtLabelErrorEvents = " establishEvents";
        public const string txtLabelErrorHandling = " handleInitialization";
        public const string txtLabelErrorGetUIStateError = " UI disabled";
        public const string txtLabelErrorTitle = " tile title ";
        public const string txtLabelErrorChangeUI = " updateUIInitialize ";
        public const string txtLabelErrorUpdating = " updateUI error";
        public const string txtLabelErrorPinLock = " pin locked";
        public const string txtLabelErrorPinUnlock = " pin unlocked";
        /// <summary>
        /// {2} is a third argument after the console name and the device name. string.Format throws
        /// FormatException if the highest slot has no matching argument.
        /// </summary>
        public const string txtLabelErrorLink = "{0}: {1} Link (testing {2})";
        public const string txtLabelErrorDeviceEvent = "{0}: {1} jog {2} (device {3})";
        public const string txtLabelErrorDevicePosition = "{0}: {1} position {2}, {3} (device {4})";
        public const string txtLabelLicensed = "{0}: {1} licensed {2}";
        public const string txtLabelErrorConfiguration = "{0}: {1} establishAttributes (testing {2})";
        public const string txtLabelErrorEnableDisable = "{0}: {1} enableDisableUI ({2})";
        /// <summary>
        /// This format has six slots, {0} to {5}, so it needs six arguments, four of them after the
        /// console and device names.
        /// </summary>
        public const string txtLabelErrorGetUIStateNormal = "{0}: {1} UI (home {2}, room {3}, tileOnly {4}, pin {5})";
        /// <summary>
        /// With the device name "Garage", 10 and 20 this gives "CPLLCSDKDeviceMount: Garage update
        /// (elevation 10, azimuth 20)".
        /// </summary>
        public const string txtLabelErrorUpdate = "{0}: {1} update (elevation {2}, azimuth {3})";
        public const string txtLabelErrorUpdateUI = "{0}: {1} updateUI (error {2}, initializing {3}, licensed {4}, enabled {5})";
        public const string txtLabelErrorEnableDisableChanged = "{0}: {1} enable/disable changed ({2})";
    }

    // Snow melt (CPLLCSDKDeviceSnowMelt). The on_ and le_ pieces begin log and exception lines.
    public static class _localText
    {
        public const string ls_Off = "Off";
        public const string ls_Ready = "Ready";
        public const string ls_Melting = "Melting";
        public const string ls_Enable = "Snow Melt";
        public const string ls_Start = "Start";
        public const string ls_Stop = "Stop";
        /// <summary>
        /// These lower-case values differ from the ls_Start and ls_Stop labels above. Using one
        /// pair in place of the other yields different text.
        /// </summary>
        public const string Start = "play";
        public const string Stop = "stop";
        /// <summary>
        /// Each unit carries its degree sign. The temperature formats below place it straight after
        /// the number with no space.
        /// </summary>
        public const string Fahrenheit = "°F";
        public const string Celsius = "°C";
        public const string UIControl = "main";
        /// <summary>
        /// This is the shared licence-flag name, and UIControl equals the Mount table's
        /// txtLabelPageMain.
        /// </summary>
        public const string UIActions = "LicenseState";
        public const string DeviceDisabled = "Disabled";
        public const string DeviceNotAvailable = "Not Available";
        /// <summary>
        /// With ("Ready", 35, Fahrenheit) this gives "Ready, slab 35°F". slabTemp with (2, Celsius)
        /// gives "Slab 2°C".
        /// </summary>
        public const string DeviceStatusSlab = "{0}, slab {1}{2}";
        public const string slabTemp = "Slab {0}{1}";
        public const string outdoorTemp = "Outdoor {0}{1}";
        /// <summary>
        /// "RetrieveAttributes()" follows {0} with no gap. A prefix ending in a space, such as
        /// on_Method, fits there. {1} to {3} take three further arguments.
        /// </summary>
        public const string on_AttributeRetrieved = "{0}RetrieveAttributes() {1} melt group {2} (was {3})";
        public const string ceStarted = "Melt Started";
        public const string ceStopped = "Melt Stopped";
        /// <summary>
        /// The on_ pieces end with a space, and the le_ pieces below end with ": ", so message text
        /// can be appended directly.
        /// </summary>
        public const string on_Method = "[SnowMelt] ";
        public const string on_Event = "[SnowMelt] event ";
        public const string on_Delegate = "[SnowMelt] configuration ";
        public const string on_Props = "[SnowMelt] properties ";
        public const string on_Actions = "[SnowMelt] actions ";
        public const string on_Events = "[SnowMelt] events ";
        public const string on_UI = "[SnowMelt] UI ";
        public const string on_UpdateUI = "[SnowMelt] update ";
        public const string le_Constructor = "[SnowMelt] constructor error: ";
        public const string le_Method = "[SnowMelt] error: ";
        public const string le_Props = "[SnowMelt] establishProperties error: ";
        public const string le_Events = "[SnowMelt] establishEvents error: ";
        public const string le_UpdateUI = "[SnowMelt] updateUI error: ";
    }

    public static class AttributeNames
    {
        /// <summary>
        /// The space is part of the attribute name, and any exact string comparison must include
        /// it.
        /// </summary>
        public const string MeltGroup = "Melt Group";
    }

    public static class _TilePropertyNames
    {
        /// <summary>
        /// These values equal the guidPropertyui... entries of CPLLCSDKDriverResources, in the same
        /// order.
        /// </summary>
        public const string UI_VIEW = "p_statusUI";
        public const string UI_VIEW_POPUP = "p_statusTrouble";
        public const string UI_VARIANT = "p_statusIcon";
        public const string UI_TITLE = "p_statusAlarm";
        public const string UI_WARNING = "p_statusOutput";
        public const string UI_WARNING_POPUP = "p_statusMedium";
    }

    public static class solnotecFenverelLinkIT
    {
        /// <summary>
        /// Inside solnotecFenverelLinkIT, the unqualified name _TilePropertyNames resolves to this
        /// nested class, which has only DETACHED. Code elsewhere must write
        /// solnotecFenverelLinkIT._TilePropertyNames to reach it.
        /// </summary>
        public static class _TilePropertyNames
        {
            public const string DETACHED = "LicenseState";
        }
    }

    // Camera (CPLLCSDKDeviceCamera).
    public static class CPLLCID
    {
        /// <summary>
        /// The trailing space lets text follow the tag directly.
        /// </summary>
        public const string TAG = "[SOLNOTEC] ";
    }
}

namespace MProp
{
    // List interlock (CPLLCSDKDeviceListInterlock, alias MP).
    public static class SOLNOTECMarshalProperties
    {
        /// <summary>
        /// With (7, "Scenes", 4) this gives "CPLLCSDKDeviceListInterlock 7: list Scenes with 4
        /// buttons". Code in SOLNOTEC.SDK.Device needs a using for MProp, or qualification, to
        /// reach it.
        /// </summary>
        public const string ListInterlockCreated = "CPLLCSDKDeviceListInterlock {0}: list {1} with {2} buttons";
        /// <summary>
        /// Joined with an id after this piece and a mode after ListInterlockModeColon, the two
        /// pieces give text like "CPLLCSDKDeviceListInterlock 7: mode 2".
        /// </summary>
        public const string SetModeOnListInterlock = "CPLLCSDKDeviceListInterlock ";
        public const string ListInterlockModeColon = ": mode ";
    }
}
