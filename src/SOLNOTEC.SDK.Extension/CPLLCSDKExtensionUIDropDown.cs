/*
 * Offers one choice from a list of strings. The choices, the current value and the label are
 * properties bound by createUI. A choice from the page's set action or the optional sequence
 * action goes through handleValue. handleValue accepts only listed values, shows the value,
 * optionally saves it and calls onValueChanged. Device values go through setValue instead, which
 * shows them and raises the changed event without the callback. setAvailable must run before
 * establishProperties, and updateAvailable is used after.
 */
namespace SOLNOTEC.SDK.Extension
{
    using Crestron.DeviceDrivers.EntityModel.Data;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A drop-down choosing one of a list of values; a choice from the UI (or the optional sequence action) calls
    /// <see cref="onValueChanged"/>, the device shows its value through <see cref="setValue"/>.
    /// </summary>
    public class CPLLCSDKExtensionUIDropDown : CPLLCSDKExtensionUIBase
    {
        public Action<string> onValueChanged;
        /// <summary>
        /// The shown label, also used in the action and event titles.
        /// </summary>
        private readonly string _label;
        /// <summary>
        /// The accepted values. handleValue rejects anything not in this list.
        /// </summary>
        private List<string> _available = new List<string>();

        #region Constructor

        /// <param name="label">Text shown with the drop-down, also the name of its action and event.</param>
        public CPLLCSDKExtensionUIDropDown(ICPLLCOwner owner, string type, int id, string label)
        {
            this.setOwner(owner);
            this.setSettings(owner?.Settings);
            this.setType(type);
            this.setId(id);
            // A null label falls back to the type.
            this._label = label ?? type;
            this.Prefix = "dd";
        }

        #endregion

        #region Values

        public string Value { get; private set; } = string.Empty;

        private string prValue => this.solnotecName + ".value";

        private string prItems => this.solnotecName + ".items";

        private string prLabel => this.solnotecName + ".label";

        /// <summary>
        /// The key of the saved value, used only when hasSave is set.
        /// </summary>
        private string svValue => $"$DD%{this.solnotecName}$";

        private string caValue => this.solnotecName + ".set";

        private string evChanged => this.solnotecName + ".changed";

        /// <summary>The choices, before the properties are established.</summary>
        public void setAvailable(List<string> available)
        {
            // Stores a copy of the list, so later changes to the caller's list do not alter the
            // choices. Null gives an empty list, which rejects every choice.
            this._available = available?.ToList() ?? new List<string>();
        }

        /// <summary>New choices, shown at once.</summary>
        public void updateAvailable(List<string> available)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Update available {string.Join(",", available ?? new List<string>())}");
            this.setAvailable(available);
            // Republishes the items. The current Value is kept even if it is no longer listed.
            this.setProperty(this.prItems, this.items());
        }

        /// <summary>Shows the value reported by the device (no callback).</summary>
        public void setValue(string value)
        {
            value = value ?? string.Empty;
            // An unchanged value pushes nothing and raises no event.
            if (value == this.Value)
            {
                return;
            }
            this.Value = value;
            this.setProperty(this.prValue, value);
            // The changed event fires for device values as well as page choices, since both pass
            // through here.
            this.raiseEvent(this.evChanged);
        }

        private List<DriverEntityAvailableValue> items() => this._available.Select(v => CPLLCIO.CreateAvailableValue(v, v)).ToList();

        #endregion

        #region Lifecycle

        public override void Dispose()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Disposing");
        }

        public override void establishAttributes()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Attributes hasSave {this.hasSave}");
            if (this.hasSave)
            {
                this.addSaved<string>(this.svValue, string.Empty);
            }
        }

        /// <summary>Takes the device's current value, else the last saved choice.</summary>
        public void retrieveAttributes(string current)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Retrieve Attributes current {current} hasSave {this.hasSave}");
            // An empty or null current with hasSave takes the saved value. Otherwise current is
            // used, with null becoming empty. For example, "" with a saved "HDMI 2" gives "HDMI
            // 2". Nothing is pushed to the page here.
            this.Value = string.IsNullOrEmpty(current) && this.hasSave ? this.getSaved<string>(this.svValue, string.Empty) : current ?? string.Empty;
        }

        public override void establishProperties()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Properties {this._available.Count} choices");
            // The items are taken from the list as set so far, so setAvailable has to run before
            // this.
            this.addProperty<IEnumerable<DriverEntityAvailableValue>>(this.prItems).Value = this.items();
            this.addProperty<string>(this.prValue).Value = this.Value;
            this.addProperty<string>(this.prLabel).Value = this._label;
            base.establishProperties();
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Actions hasSequence {this.hasSequence}");
            // The page's value binding sends its choice here.
            this.addSetAction<string>(this.prValue, this.handleValue);
            this.removeAction(this.caValue);
            if (this.hasSequence)
            {
                // The sequence action offers the published items as its choices.
                this.addSequenceAction<string>(this.caValue, friendlyName(this.getSettings()?.coverType, "Set " + this._label), this._label, this.handleValue, "STRING", null, this.prItems);
            }
        }

        public override void establishEvents()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Events hasEvent {this.hasEvent}");
            this.removeEvent(this.evChanged);
            if (this.hasEvent)
            {
                this.addEvent(this.evChanged, friendlyName(this.getSettings()?.coverType, this._label + " Changed"));
            }
        }

        public override string createUI(int indent = 15)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Create UI indent {indent}");
            return CPLLCSDKUIX.uiBeginOfLine("dropdown", indent)
                + CPLLCSDKUIX.uiId(this.Id)
                + CPLLCSDKUIX.uiLabel(this.prLabel)
                + CPLLCSDKUIX.uiValue(this.prValue)
                + CPLLCSDKUIX.uiBound("items", this.prItems)
                + this.uiCommon()
                + CPLLCSDKUIX.uiEndofLine();
        }

        public override void initializeUI()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Initialize UI value {this.Value}");
            this.setProperty(this.prLabel, this._label);
            this.setProperty(this.prItems, this.items());
            this.setProperty(this.prValue, this.Value);
            this.setUIInitialized(true);
        }

        public override void updateUI(bool visible = true, bool enabled = true)
        {
            base.updateUI(visible, enabled);
            // After the base update the current value is pushed again.
            this.setProperty(this.prValue, this.Value);
        }

        #endregion

        #region Handlers

        /// <summary>A choice from the UI or the sequence action (runs only while active); unknown values are ignored.</summary>
        private void handleValue(string value)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Value {value} isActive {this.isActive}");
            // The match is exact and case-sensitive, so "hdmi 1" is rejected when "HDMI 1" is
            // listed.
            if (!this._available.Contains(value))
            {
                return;
            }
            // setValue returns early when the value is unchanged, but the save and the callback
            // below still run. Choosing the current value again therefore still calls
            // onValueChanged.
            this.setValue(value);
            if (this.hasSave)
            {
                // The value is saved only after setValue, so the saved value always matches a
                // listed choice.
                this.storeSaved<string>(this.svValue, value);
            }
            this.onValueChanged?.Invoke(value);
        }

        #endregion
    }
}
