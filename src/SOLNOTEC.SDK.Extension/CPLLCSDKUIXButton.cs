/*
 * Holds the settings of one UI button as plain mutable properties, each backed by a field with a
 * default. Strings start empty, hasAction starts true and the other flags start false. ToString
 * puts only index, id, icon, text, active, navigation and hasAction into one line, leaving out the
 * UI text, feedback, moving, parameter and icon-flag values.
 */
namespace SOLNOTEC.SDK.Extension
{
    public class CPLLCSDKUIXButton
    {
        private int _index = 0;
        private string _id = string.Empty;
        private string _icon = string.Empty;
        private string _text = string.Empty;
        private string _uiText = string.Empty;
        private string _uiFeedback = string.Empty;
        private string _uiMoving = string.Empty;
        private bool _active = false;
        /// <summary>
        /// This is the only flag defaulting to true, so a new button counts as having an action
        /// until it is cleared.
        /// </summary>
        private bool _hasAction = true;
        private string _actionParameters = string.Empty;
        private bool _hasNavigation = false;
        private string _navigation = string.Empty;
        private string _navigationParameters = string.Empty;
        private bool _noAttributes = false;
        private bool _hasStatusIcon = false;

        public CPLLCSDKUIXButton() { }

        public int index { get => _index; set => _index = value; }
        public string id { get => _id; set => _id = value; }
        public string icon { get => _icon; set => _icon = value; }
        public string text { get => _text; set => _text = value; }
        public string uiText { get => _uiText; set => _uiText = value; }
        public string uiFeedback { get => _uiFeedback; set => _uiFeedback = value; }
        public string uiMoving { get => _uiMoving; set => _uiMoving = value; }
        public bool active { get => _active; set => _active = value; }
        public bool hasAction { get => _hasAction; set => _hasAction = value; }
        public string actionParameters { get => _actionParameters; set => _actionParameters = value; }
        public bool hasNavigation { get => _hasNavigation; set => _hasNavigation = value; }
        public string navigation { get => _navigation; set => _navigation = value; }
        public string navigationParameters { get => _navigationParameters; set => _navigationParameters = value; }
        public bool noAttributes { get => _noAttributes; set => _noAttributes = value; }
        public bool hasStatusIcon { get => _hasStatusIcon; set => _hasStatusIcon = value; }

        /// <summary>
        /// Empty strings print as nothing, so a fresh button reads as "index : 0 id :  icon  text
        /// active False navigation  hasAction True".
        /// </summary>
        public override string ToString() => $"index : {index} id : {id} icon {icon} text {text} active {active} navigation {navigation} hasAction {hasAction}";
    }
}
