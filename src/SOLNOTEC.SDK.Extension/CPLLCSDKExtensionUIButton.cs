/*
 * Wraps one configured button for the page. Its label and icon live in two named properties, an
 * optional press action and an optional "pressed" event are registered by name, and createUI emits
 * one button line bound to those names. A press runs pressed, which calls onButtonPressed and then
 * raises the event. initializeUI pushes the stored text and icon, and setButton or updateUI change
 * them later.
 */
namespace SOLNOTEC.SDK.Extension
{
    using System;

    /// <summary>
    /// One UI button (text and icon from its <see cref="CPLLCSDKUIXButton"/>): pressing it (from the page, or through the
    /// optional sequence action) calls <see cref="onButtonPressed"/> and raises the optional "pressed" event.
    /// </summary>
    public class CPLLCSDKExtensionUIButton : CPLLCSDKExtensionUIBase
    {
        /// <summary>
        /// Set by the owner. A button list sets it to its own press, so a page press on a list
        /// entry reaches the list's checks and handler.
        /// </summary>
        public Action onButtonPressed;

        #region Constructor

        /// <summary>
        /// Only stores identity, settings and the button data. Nothing is registered until the
        /// establish methods run.
        /// </summary>
        public CPLLCSDKExtensionUIButton(ICPLLCOwner Core, string Name, int iSerialOffset, CPLLCSDKUIXButton value)
        {
            this.setOwner(Core);
            this.setSettings(Core?.Settings);
            this.setType(Name);
            this.setId(iSerialOffset);
            this.Value = value;
            this.Prefix = "btn";
        }

        #endregion

        #region Values

        public CPLLCSDKUIXButton Value { get; }

        protected string prLabel => this.solnotecName + ".label";

        protected string prIcon => this.solnotecName + ".icon";

        private string cmdPress => this.solnotecName + ".press";

        private string caPress => this.getCA() + " - Press";

        private string evPressed => this.solnotecName + ".pressed";

        /// <summary>
        /// The action title is built from the type and Value.text each time it is read. A
        /// registered action keeps the title it had when establishActions last ran.
        /// </summary>
        private string text => friendlyName(this.getType(), this.Value.text);

        /// <summary>
        /// For example, text "Scene 1" with an empty uiText shows "Scene 1".
        /// </summary>
        private string uiText => string.IsNullOrEmpty(this.Value.uiText) ? this.Value.text : this.Value.uiText;

        /// <summary>Sets the button's name and shown text.</summary>
        public void setButton(string label, string text)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Set button {label} '{text}'");
            // label renames the button (its action titles use Value.text), while text is what the
            // page shows. Only the shown label property is pushed here.
            this.Value.text = label;
            this.Value.uiText = text;
            this.setProperty(this.prLabel, text);
        }

        #endregion

        #region Lifecycle

        public override void Dispose()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Disposing");
        }

        public override void establishProperties()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Properties");
            this.addProperty<string>(this.prLabel);
            this.addProperty<string>(this.prIcon);
            base.establishProperties();
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Actions hasAction {this.Value.hasAction} hasSequence {this.hasSequence}");
            // Both names are removed first, so a repeated call leaves only the actions whose flags
            // are now set.
            this.removeAction(this.cmdPress);
            this.removeAction(this.caPress);
            if (this.Value.hasAction)
            {
                // This is the command the page button invokes. createUI binds it under the same
                // hasAction flag, so without this the bound command would not exist.
                this.addSequenceAction(this.cmdPress, this.text, this.pressed);
            }
            if (this.hasSequence)
            {
                // A second, UI-titled action runs the same press for sequences.
                this.addSequenceAction(this.caPress, "UI - " + this.text, this.pressed);
            }
        }

        public override void establishEvents()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Events hasEvent {this.hasEvent}");
            this.removeEvent(this.evPressed);
            if (this.hasEvent)
            {
                this.addEvent(this.evPressed, this.text + " - Pressed");
            }
        }

        public override string createUI(int indent = 15)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Create UI indent {indent}");
            // Action and navigation attributes are added only when their flags are set. A button
            // with neither flag renders only its label, icon and common attributes.
            return CPLLCSDKUIX.uiBeginOfLine("button", indent)
                + CPLLCSDKUIX.uiId(this.Id)
                + this.uiContent()
                + (this.Value.hasAction ? CPLLCSDKUIX.uiButtonAction(this.cmdPress) + CPLLCSDKUIX.uiActionParameters(this.Value.actionParameters) : string.Empty)
                + (this.Value.hasNavigation ? CPLLCSDKUIX.uiNavigation(this.Value.navigation) + CPLLCSDKUIX.uiNavigationParameters(this.Value.navigationParameters) : string.Empty)
                + this.uiCommon()
                + CPLLCSDKUIX.uiEndofLine();
        }

        /// <summary>The bound text and icon attributes.</summary>
        protected virtual string uiContent() => CPLLCSDKUIX.uiLabel(this.prLabel) + CPLLCSDKUIX.uiIcon(this.prIcon);

        public override void initializeUI()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Initialize UI {this.Value}");
            // The uiText fallback means a button never renamed through setButton still shows
            // Value.text.
            this.setProperty(this.prLabel, this.uiText);
            this.setProperty(this.prIcon, this.Value.icon);
            this.setUIInitialized(true);
        }

        /// <summary>Shows <paramref name="uiText"/> and the icon <paramref name="extra"/>; visible when <paramref name="canChange"/>, enabled when <paramref name="canExecute"/>.</summary>
        public void updateUI(string uiText, string extra, bool canChange, bool canExecute)
        {
            this.setProperty(this.prLabel, uiText);
            this.setProperty(this.prIcon, extra);
            this.updateUI(canChange, canExecute);
        }

        /// <summary>Raises the "pressed" event.</summary>
        public void triggerEvent()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Trigger event hasEvent {this.hasEvent}");
            this.raiseEvent(this.evPressed);
        }

        #endregion

        #region Handlers

        private void pressed()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Pressed");
            // The callback runs before the event is raised.
            this.onButtonPressed?.Invoke();
            this.triggerEvent();
        }

        #endregion
    }
}
