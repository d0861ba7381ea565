/*
 * Holds one device driver's configuration as a flat bag of flags, labels, icon names and numeric
 * limits, each exposed by a get/set property over a private field. No property validates its value
 * or affects any other, so keeping related settings consistent, such as min, max and step, is left
 * to whoever fills the object. Defaults come only from field initializers, since the class has no
 * constructor logic. The one computed member, isCelsius, settles the temperature scale by letting
 * the tempScale string override what the device reports.
 */
using System.Collections.Generic;

namespace SOLNOTEC.SDK
{
    public class CPLLCSDKDeviceSettings
    {
        /// <summary>
        /// Fields from here through _units have no initializer, so the flags start false and _min
        /// and _units start at 0; every field declared after them has an explicit default.
        /// </summary>
        private bool _isTesting;
        private bool _isExtension;
        private bool _isDevice;
        private bool _isSerial;
        private bool _isTcp;
        private bool _hasLogin;
        private bool _inOverview;
        private bool _hasMultiState;
        private bool _eatClick;
        private bool _eventItem;
        private bool _hasFields;
        private bool _promptFeedback;
        private bool _promptFields;
        private bool _promptAuto;
        private bool _promptAutoSeconds;
        private bool _promptStop;
        private bool _promptPolling;
        private bool _promptIcons;
        private bool _promptTransition;
        private bool _promptTempScale;
        private bool _defHome;
        private bool _defFeedback;
        private bool _defStop;
        private bool _forceStop;
        private bool _forcePin;
        private bool _forceFeedback;
        private bool _hasHome;
        private bool _hasClick;
        private bool _hasTileOnly;
        private bool _hasAuto;
        private bool _hasAutoSeconds;
        private bool _hasOpen;
        private bool _hasClose;
        private bool _hasToggle;
        private bool _useOnlyFeedback;
        private bool _hasPin;
        private bool _onlyPin;
        private bool _autoRunning;
        /// <summary>
        /// With _min 0, _max 600 and _step 1, an untouched object describes a 0 to 600 range in
        /// steps of 1; nothing here checks that min is below max or that step is positive.
        /// </summary>
        private long _min;
        private long _units;
        private string _defHost = string.Empty;
        /// <summary>
        /// 23 is the port registered for Telnet; it is only a starting value, and the setter
        /// accepts any int, including numbers outside the valid port range.
        /// </summary>
        private int _defPort = 23;
        /// <summary>
        /// The login defaults and the license key start as empty strings rather than null, though
        /// the setters will store null if given it.
        /// </summary>
        private string _defUsername = string.Empty;
        private string _defPassword = string.Empty;
        private string _licenseKey = string.Empty;
        /// <summary>
        /// These capability flags start true, so a fresh object has actions, events, saved state,
        /// enable/disable, feedback actions and a UI switched on until a caller clears them.
        /// </summary>
        private bool _hasActions = true;
        private bool _hasEvents = true;
        private bool _useSaveState = true;
        private bool _hasEnableDisable = true;
        private bool _hasFeedbackActions = true;
        private bool _hasUi = true;
        private string _ui = "gapAutomationNetwork";
        private string _coverType = string.Empty;
        private string _uiTitle = "Name";
        /// <summary>
        /// These four prompt flags start true, while every other prompt flag declared above starts
        /// false.
        /// </summary>
        private bool _promptScreen = true;
        private bool _promptPin = true;
        private bool _promptTileOnly = true;
        private bool _promptClick = true;

        /// <summary>
        /// Room, click and tile-only defaults start true while home, feedback and stop defaults
        /// start false; _defAuto holds the same "Open" word as _textOpen.
        /// </summary>
        private bool _defRoom = true;
        private bool _defClick = true;
        private bool _defTileOnly = true;
        private string _defAuto = "Open";
        private string _defPin = string.Empty;
        /// <summary>
        /// Unlike _hasHome, _hasClick and _hasTileOnly above, which start false, _hasRoom starts
        /// true.
        /// </summary>
        private bool _hasRoom = true;
        private string _statusDetail = string.Empty;
        private string _selectorLabel = string.Empty;
        private string _tempScale = string.Empty;
        /// <summary>
        /// Starts as an empty list, so a fresh object never returns null here; the property hands
        /// out this same instance, so adding to the returned list changes these settings directly.
        /// </summary>
        private List<string> _selectorChoices = new List<string>();
        private string _initialPin = string.Empty;
        /// <summary>
        /// This class attaches no unit to _pinExpire, _autoClose or the range fields; callers
        /// decide how to read them.
        /// </summary>
        private long _pinExpire = 10;
        private long _autoClose = 5;
        private long _max = 600;
        private long _step = 1;
        /// <summary>
        /// Open and close each carry an icon, a text label, a ui value, a feedback value and an
        /// in-progress label; stop has no in-progress label, and its feedback default differs from
        /// its ui value, while open and close use the same word for both.
        /// </summary>
        private string _iconOpen = "sharpFill";
        private string _textOpen = "Open";
        private string _uiOpen = "open";
        private string _uiOpenFeedback = "open";
        private string _uiOpening = "Opening";
        private string _iconClose = "triangleClosed";
        private string _textClose = "Close";
        private string _uiClose = "close";
        private string _uiCloseFeedback = "close";
        private string _uiClosing = "Closing";
        private string _iconStop = "syncGrey";
        private string _textStop = "Stop";
        private string _uiStop = "stop";
        private string _uiStopFeedback = "amber";
        /// <summary>
        /// Toggle has only a text label, with no icon or ui value of its own.
        /// </summary>
        private string _textToggle = "Move";
        private string _uiAutoMinutes = "minutes";
        private string _uiAutoSeconds = "seconds";

        /// <summary>
        /// Every property below is a direct pass-through to its field with no validation, change
        /// notification or locking, so concurrent writers need their own synchronisation.
        /// </summary>
        public bool isTesting { get => _isTesting; set => _isTesting = value; }
        public bool isExtension { get => _isExtension; set => _isExtension = value; }
        public bool isDevice { get => _isDevice; set => _isDevice = value; }
        public bool isSerial { get => _isSerial; set => _isSerial = value; }
        public bool isTcp { get => _isTcp; set => _isTcp = value; }
        public string defHost { get => _defHost; set => _defHost = value; }
        public int defPort { get => _defPort; set => _defPort = value; }

        public bool hasLogin { get => _hasLogin; set => _hasLogin = value; }
        public string defUsername { get => _defUsername; set => _defUsername = value; }
        public string defPassword { get => _defPassword; set => _defPassword = value; }
        public string licenseKey { get => _licenseKey; set => _licenseKey = value; }

        public bool hasActions { get => _hasActions; set => _hasActions = value; }
        public bool hasEvents { get => _hasEvents; set => _hasEvents = value; }
        public bool useSaveState { get => _useSaveState; set => _useSaveState = value; }
        public bool hasEnableDisable { get => _hasEnableDisable; set => _hasEnableDisable = value; }
        public bool inOverview { get => _inOverview; set => _inOverview = value; }
        public bool hasFeedbackActions { get => _hasFeedbackActions; set => _hasFeedbackActions = value; }
        public bool hasMultiState { get => _hasMultiState; set => _hasMultiState = value; }
        public bool hasUi { get => _hasUi; set => _hasUi = value; }
        public string ui { get => _ui; set => _ui = value; }
        public string coverType { get => _coverType; set => _coverType = value; }
        public string uiTitle { get => _uiTitle; set => _uiTitle = value; }
        public bool eatClick { get => _eatClick; set => _eatClick = value; }
        public bool eventItem { get => _eventItem; set => _eventItem = value; }
        public bool hasFields { get => _hasFields; set => _hasFields = value; }
        public bool promptScreen { get => _promptScreen; set => _promptScreen = value; }
        public bool promptPin { get => _promptPin; set => _promptPin = value; }
        public bool promptTileOnly { get => _promptTileOnly; set => _promptTileOnly = value; }
        public bool promptClick { get => _promptClick; set => _promptClick = value; }
        public bool promptFeedback { get => _promptFeedback; set => _promptFeedback = value; }
        public bool promptFields { get => _promptFields; set => _promptFields = value; }
        public bool promptAuto { get => _promptAuto; set => _promptAuto = value; }
        public bool promptAutoSeconds { get => _promptAutoSeconds; set => _promptAutoSeconds = value; }
        public bool promptStop { get => _promptStop; set => _promptStop = value; }
        public bool promptPolling { get => _promptPolling; set => _promptPolling = value; }
        public bool promptIcons { get => _promptIcons; set => _promptIcons = value; }
        public bool promptTransition { get => _promptTransition; set => _promptTransition = value; }
        public bool promptTempScale { get => _promptTempScale; set => _promptTempScale = value; }
        public bool defHome { get => _defHome; set => _defHome = value; }
        public bool defRoom { get => _defRoom; set => _defRoom = value; }
        public bool defClick { get => _defClick; set => _defClick = value; }
        public bool defFeedback { get => _defFeedback; set => _defFeedback = value; }
        public bool defTileOnly { get => _defTileOnly; set => _defTileOnly = value; }
        public string defAuto { get => _defAuto; set => _defAuto = value; }
        public bool defStop { get => _defStop; set => _defStop = value; }
        public string defPin { get => _defPin; set => _defPin = value; }
        public bool forceStop { get => _forceStop; set => _forceStop = value; }
        public bool forcePin { get => _forcePin; set => _forcePin = value; }
        public bool forceFeedback { get => _forceFeedback; set => _forceFeedback = value; }
        public bool hasHome { get => _hasHome; set => _hasHome = value; }
        public bool hasRoom { get => _hasRoom; set => _hasRoom = value; }
        public bool hasClick { get => _hasClick; set => _hasClick = value; }
        public bool hasTileOnly { get => _hasTileOnly; set => _hasTileOnly = value; }
        public bool hasAuto { get => _hasAuto; set => _hasAuto = value; }
        public bool hasAutoSeconds { get => _hasAutoSeconds; set => _hasAutoSeconds = value; }
        public bool hasOpen { get => _hasOpen; set => _hasOpen = value; }
        public bool hasClose { get => _hasClose; set => _hasClose = value; }
        public bool hasToggle { get => _hasToggle; set => _hasToggle = value; }
        public bool useOnlyFeedback { get => _useOnlyFeedback; set => _useOnlyFeedback = value; }
        public string statusDetail { get => _statusDetail; set => _statusDetail = value; }
        public string selectorLabel { get => _selectorLabel; set => _selectorLabel = value; }
        public string tempScale { get => _tempScale; set => _tempScale = value; }
        /// <summary>
        /// Replacing the list swaps the reference outright, and a null assigned here is returned as
        /// null by later reads.
        /// </summary>
        public List<string> selectorChoices { get => _selectorChoices; set => _selectorChoices = value; }
        public bool hasPin { get => _hasPin; set => _hasPin = value; }
        public string initialPin { get => _initialPin; set => _initialPin = value; }
        public long pinExpire { get => _pinExpire; set => _pinExpire = value; }
        public bool onlyPin { get => _onlyPin; set => _onlyPin = value; }
        public long autoClose { get => _autoClose; set => _autoClose = value; }
        public bool autoRunning { get => _autoRunning; set => _autoRunning = value; }
        public long min { get => _min; set => _min = value; }
        public long max { get => _max; set => _max = value; }
        public long step { get => _step; set => _step = value; }
        public long units { get => _units; set => _units = value; }
        public string iconOpen { get => _iconOpen; set => _iconOpen = value; }
        public string textOpen { get => _textOpen; set => _textOpen = value; }
        public string uiOpen { get => _uiOpen; set => _uiOpen = value; }
        public string uiOpenFeedback { get => _uiOpenFeedback; set => _uiOpenFeedback = value; }
        public string uiOpening { get => _uiOpening; set => _uiOpening = value; }
        public string iconClose { get => _iconClose; set => _iconClose = value; }
        public string textClose { get => _textClose; set => _textClose = value; }
        public string uiClose { get => _uiClose; set => _uiClose = value; }
        public string uiCloseFeedback { get => _uiCloseFeedback; set => _uiCloseFeedback = value; }
        public string uiClosing { get => _uiClosing; set => _uiClosing = value; }
        public string iconStop { get => _iconStop; set => _iconStop = value; }
        public string textStop { get => _textStop; set => _textStop = value; }
        public string uiStop { get => _uiStop; set => _uiStop = value; }
        public string uiStopFeedback { get => _uiStopFeedback; set => _uiStopFeedback = value; }
        public string textToggle { get => _textToggle; set => _textToggle = value; }
        public string uiAutoMinutes { get => _uiAutoMinutes; set => _uiAutoMinutes = value; }
        public string uiAutoSeconds { get => _uiAutoSeconds; set => _uiAutoSeconds = value; }

        /// <summary>
        /// Returns true for "celsius", false for "fahrenheit", and otherwise falls back to
        /// deviceCelsius; the comparisons are exact and case-sensitive, so "Celsius", an empty
        /// string or null all defer to the device. For example, tempScale "fahrenheit" with
        /// deviceCelsius true gives false, and tempScale "" with deviceCelsius true gives true.
        /// </summary>
        public bool isCelsius(bool deviceCelsius)
        {
            if (tempScale == "celsius") return true;
            if (tempScale == "fahrenheit") return false;
            return deviceCelsius;
        }
    }
}
