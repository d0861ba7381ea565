/*
 * Extends the navigation button with three more bound texts: a secondary text, a status text and a
 * status icon. establishProperties registers them before the base properties, and uiContent
 * appends their bindings to the base markup. updateUI then writes all of them, plus the label and
 * the visibility, in one call.
 */
namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A navigation tile button that also shows a secondary text, a status text and (when its
    /// <see cref="CPLLCSDKUIXButton.hasStatusIcon"/>) a status icon.
    /// </summary>
    public class CPLLCSDKExtensionUIStatusButton : CPLLCSDKExtensionUIButton
    {
        #region Constructor

        public CPLLCSDKExtensionUIStatusButton(ICPLLCOwner owner, string type, int id, CPLLCSDKUIXButton button)
            : base(owner, type, id, button)
        {
            this.Prefix = "sbtn";
        }

        #endregion

        #region Values

        private string prSecondary => this.solnotecName + ".secondary";

        private string prStatus => this.solnotecName + ".status";

        private string prStatusIcon => this.solnotecName + ".statusIcon";

        #endregion

        #region Lifecycle

        public override void establishProperties()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Status Properties");
            this.addProperty<string>(this.prSecondary);
            this.addProperty<string>(this.prStatus);
            this.addProperty<string>(this.prStatusIcon);
            base.establishProperties();
        }

        /// <summary>
        /// The secondaryIcon binding is emitted only when the button's hasStatusIcon is set, and
        /// updateUI follows the same choice.
        /// </summary>
        protected override string uiContent() =>
            base.uiContent()
            + CPLLCSDKUIX.uiSecondaryLabel(this.prSecondary)
            + CPLLCSDKUIX.uiStatus(this.prStatus)
            + (this.Value.hasStatusIcon ? CPLLCSDKUIX.uiStatusIcon(this.prStatusIcon) : string.Empty);

        /// <summary>Shows the name, status, status icon (else the icon) and secondary text, with visibility and enabling.</summary>
        public void updateUI(string name, string status, string icon, string uiText, bool visible, bool enabled)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Update UI {name} '{status}' icon {icon}");
            this.setProperty(this.prLabel, name);
            this.setProperty(this.prSecondary, uiText);
            this.setProperty(this.prStatus, status);
            // The icon goes to the status icon property when hasStatusIcon is set, and otherwise
            // to the button's own icon property, matching the binding that uiContent emitted.
            this.setProperty(this.Value.hasStatusIcon ? this.prStatusIcon : this.prIcon, icon);
            this.updateUI(visible, enabled);
        }

        #endregion
    }
}
