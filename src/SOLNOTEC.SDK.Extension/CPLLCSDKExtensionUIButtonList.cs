/*
 * Manages up to cLimit buttons whose names and per-button values come from configuration items
 * added in establishAttributes and read back in retrieveAttributes. A button with a blank name is
 * left out of the page, the events and presses. Child buttons do the rendering, and Link routes
 * their presses into press. press checks isActive and the name, then pressed raises that button's
 * event and calls onButtonPressed. One sequence action takes a button name, resolves it with find
 * and presses it. The names, values and buttons lists stay index-aligned, so index i means the
 * same button in all three.
 */
namespace SOLNOTEC.SDK.Extension
{
    using Crestron.DeviceDrivers.EntityModel.Data;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A list of named buttons. Each button's name, and one value per entry of <see cref="Parameters"/>, are configuration
    /// items; a blank name leaves the button out. A press (page, sequence action or <see cref="press"/>) calls
    /// <see cref="onButtonPressed"/> with the button's index and raises its event; <see cref="getValues"/> gives its values.
    /// </summary>
    public class CPLLCSDKExtensionUIButtonList : CPLLCSDKExtensionUIBase
    {
        /// <summary>
        /// The constructor clamps the requested number into 0..cLimit. For example, 60 gives 50
        /// buttons and -3 gives none.
        /// </summary>
        public const int cLimit = 50;
        /// <summary>
        /// createUI puts this many buttons in each button group row.
        /// </summary>
        public const int cColumns = 2;
        public Action<int> onButtonPressed;
        /// <summary>
        /// These three lists always have getCount() entries, filled in the constructor and updated
        /// in place by index.
        /// </summary>
        protected readonly List<CPLLCSDKExtensionUIButton> buttons = new List<CPLLCSDKExtensionUIButton>();
        protected readonly List<string> names = new List<string>();
        private readonly List<string[]> values = new List<string[]>();
        private readonly string itemName;

        #region Constructor

        public CPLLCSDKExtensionUIButtonList(ICPLLCOwner owner, string type, int id, string item, int number)
        {
            this.setOwner(owner);
            this.setSettings(owner?.Settings);
            this.setCodeType(type);
            this.setCodeId(id);
            this.setCount(Math.Max(0, Math.Min(number, cLimit)));
            this.Item = item;
            // The lower-cased item name forms every configuration key and the property and action
            // names.
            this.itemName = CPLLCSDKUIX.uiRemoveSpaces(item).ToLowerInvariant();
            this.Prefix = "bl";
            this.hasVisible = false;
            this.hasEnable = false;
            for (int index = 0; index < this.getCount(); index++)
            {
                // Each child gets id + index and the label ioLabel(index). Sequences and events
                // are off on children because the list registers its own per-button events and the
                // single named press action.
                this.buttons.Add(new CPLLCSDKExtensionUIButton(owner, item, id + index, new CPLLCSDKUIXButton { text = this.ioLabel(index), uiText = this.ioLabel(index) }) { hasSequence = false, hasEvent = false });
                // A blank name until retrieveAttributes reads configuration, so no button counts
                // as named before then.
                this.names.Add(string.Empty);
                this.values.Add(new string[0]);
            }
        }

        #endregion

        #region Values

        /// <summary>Name of one button (e.g. "Scene").</summary>
        public string Item { get; }

        /// <summary>Names of the values configured for each button.</summary>
        public string[] Parameters { get; set; } = new string[0];

        /// <summary>Help text of the value items.</summary>
        public string Example { get; set; }

        /// <summary>Configuration key of a button's name.</summary>
        public string ioText(int index) => $"{this.itemName}{index + 1}";

        /// <summary>Configuration key of one of a button's values.</summary>
        public string ioParam(int index, string parameter) => this.ioText(index) + CPLLCSDKUIX.uiRemoveSpaces(parameter);

        /// <summary>
        /// A 1-based title, for example Item "Scene" with index 0 gives "Scene 1". It also serves
        /// as the child's initial text and the configuration item's title.
        /// </summary>
        public string ioLabel(int index) => $"{this.Item} {index + 1}";

        /// <summary>
        /// This property holds the named buttons as choices for the sequence action.
        /// </summary>
        private string prNames => this.itemName + "Names";

        private string caPress => this.itemName + "Press";

        /// <summary>
        /// The name follows the 1-based position, not the configured name, so renaming a button
        /// keeps its event name.
        /// </summary>
        private string evPressed(int index) => $"{this.Prefix}{this.getCodeId()}.pressed{index + 1}";

        /// <summary>
        /// Out-of-range and blank entries give false. press, the events, createUI and updateUI all
        /// go through this check.
        /// </summary>
        public bool isNamed(int index) => index >= 0 && index < this.names.Count && this.names[index] != string.Empty;

        /// <summary>Index of the named button called <paramref name="name"/>, -1 if none.</summary>
        public int find(string name) => this.names.FindIndex(n => n != string.Empty && string.Equals(n, name?.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>The configured values of a button, in the order of <see cref="Parameters"/>.</summary>
        public string[] getValues(int index) => index >= 0 && index < this.values.Count ? this.values[index] : new string[0];

        /// <summary>
        /// The named indices, in ascending order.
        /// </summary>
        private IEnumerable<int> named => Enumerable.Range(0, this.names.Count).Where(this.isNamed);

        #endregion

        #region Lifecycle

        public override void Dispose()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Disposing");
            foreach (CPLLCSDKExtensionUIButton button in this.buttons)
            {
                button.Dispose();
            }
        }

        public override void Link(bool isTesting = false)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Link isTesting {isTesting}");
            base.Link(isTesting);
            for (int index = 0; index < this.buttons.Count; index++)
            {
                // This copy is needed because a for variable is shared across iterations. Lambdas
                // capturing index itself would all see its final value, buttons.Count.
                int position = index;
                this.buttons[index].onConsole = this.consoleWrite;
                this.buttons[index].onException = this.onException;
                // Page presses on a child go through press, so the active and name checks apply to
                // them as well.
                this.buttons[index].onButtonPressed = () => this.press(position);
                this.buttons[index].Link(isTesting);
            }
        }

        public override void establishAttributes()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Attributes {this.getCount()} buttons, parameters {string.Join(",", this.Parameters)}");
            for (int index = 0; index < this.getCount(); index++)
            {
                // One name item per button, keyed by ioText and titled by ioLabel, plus one item
                // per Parameters entry keyed by ioParam. A change to Parameters after this does
                // not add items.
                this.getOwner().Configuration.addString(this.ioText(index), this.ioLabel(index), "Device", string.Empty, false, false);
                foreach (string parameter in this.Parameters)
                {
                    this.getOwner().Configuration.addString(this.ioParam(index, parameter), $"{this.ioLabel(index)} {parameter}", this.Example ?? string.Empty, string.Empty, false, false);
                }
            }
        }

        public override void retrieveAttributes()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Retrieve Attributes");
            for (int index = 0; index < this.getCount(); index++)
            {
                int position = index;
                // A missing or null configuration value becomes an empty string, which leaves the
                // button unnamed.
                this.names[index] = this.getOwner().Configuration.getString(this.ioText(index))?.Trim() ?? string.Empty;
                // One value per Parameters entry, in the same order. Each is trimmed, and a
                // missing one becomes empty.
                this.values[index] = this.Parameters.Select(p => this.getOwner().Configuration.getString(this.ioParam(position, p))?.Trim() ?? string.Empty).ToArray();
                if (this.isNamed(index))
                {
                    // Only named buttons are renamed. A blank one keeps its ioLabel text and is
                    // hidden anyway.
                    this.buttons[index].setButton(this.names[index], this.names[index]);
                }
            }
            // Republishes the choices after the names are read, so the sequence action offers the
            // current names.
            this.setProperty(this.prNames, this.available());
        }

        private List<DriverEntityAvailableValue> available() => this.named.Select(i => CPLLCIO.CreateAvailableValue(this.names[i], this.names[i])).ToList();

        public override void establishProperties()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Properties");
            foreach (CPLLCSDKExtensionUIButton button in this.buttons)
            {
                button.establishProperties();
            }
            // Children's properties come first, then the choice list of whatever names are known
            // at this point.
            this.addProperty<IEnumerable<DriverEntityAvailableValue>>(this.prNames).Value = this.available();
            base.establishProperties();
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Actions hasSequence {this.hasSequence}");
            foreach (CPLLCSDKExtensionUIButton button in this.buttons)
            {
                button.establishActions();
            }
            this.removeAction(this.caPress);
            // Registered only when at least one button is named. The chosen name goes through
            // find, so an unknown name gives -1, which press ignores.
            if (this.hasSequence && this.named.Any())
            {
                this.addSequenceAction<string>(this.caPress, friendlyName(this.getType(), this.Item + " Press"), this.itemName, key => this.press(this.find(key)), "STRING", null, this.prNames);
            }
        }

        public override void establishEvents()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Events hasEvent {this.hasEvent}");
            for (int index = 0; index < this.getCount(); index++)
            {
                this.removeEvent(this.evPressed(index));
                if (this.hasEvent && this.isNamed(index))
                {
                    string activity = this.names[index] + " Pressed";
                    // With the settings' eventItem true, the title goes through friendlyName with
                    // Item. Otherwise it is just, for example, "Movie Pressed".
                    this.addEvent(this.evPressed(index), this.getSettings()?.eventItem == true ? friendlyName(this.Item, activity) : activity);
                }
            }
        }

        public override string createUI(int indent = 12)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Create UI indent {indent}");
            // Named indices in order. For example, names at 0, 2 and 5 give the rows [0,2] and [5]
            // with cColumns 2.
            List<int> shown = this.named.ToList();
            if (shown.Count == 0)
            {
                // With no named button nothing is rendered, not even the empty control group.
                return string.Empty;
            }
            string rows = string.Empty;
            for (int i = 0; i < shown.Count; i += cColumns)
            {
                // Groups are nested 3 deeper than the control group, and buttons 6 deeper.
                rows += CPLLCSDKUIX.uiButtonGroupBegin(indent + 3)
                    + string.Concat(shown.Skip(i).Take(cColumns).Select(index => this.buttons[index].createUI(indent + 6)))
                    + CPLLCSDKUIX.uiButtonGroupEnd(indent + 3);
            }
            return CPLLCSDKUIX.uiControlGroupBegin(indent) + rows + CPLLCSDKUIX.uiControlGroupEnd(indent);
        }

        public override void initializeUI()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Initialize UI");
            foreach (CPLLCSDKExtensionUIButton button in this.buttons)
            {
                button.initializeUI();
            }
            // This runs after the children initialize, so the configured names overwrite the
            // labels the children just set.
            this.updateUI();
            this.setUIInitialized(true);
        }

        /// <summary>Shows the named buttons, each enabled when <paramref name="enabled"/> and <see cref="canPress"/>.</summary>
        public override void updateUI(bool visible = true, bool enabled = true)
        {
            foreach (int index in this.named)
            {
                // visible goes to the child's canChange. Each call also re-pushes the name and the
                // child's stored icon.
                this.buttons[index].updateUI(this.names[index], this.buttons[index].Value.icon, visible, enabled && this.canPress(index));
            }
        }

        #endregion

        #region Handlers

        /// <summary>Presses a named button (only while active).</summary>
        public void press(int index)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Press {index} isActive {this.isActive}");
            // An inactive list, a negative or out-of-range index, or a blank name returns quietly.
            // This also covers a failed find (-1).
            if (!this.isActive || !this.isNamed(index))
            {
                return;
            }
            this.pressed(index);
        }

        /// <summary>Whether the page offers the button for pressing.</summary>
        protected virtual bool canPress(int index) => true;

        /// <summary>
        /// The event is raised before onButtonPressed. This is the override point for subclasses,
        /// and it runs only after press's checks.
        /// </summary>
        protected virtual void pressed(int index)
        {
            this.raiseEvent(this.evPressed(index));
            this.onButtonPressed?.Invoke(index);
        }

        #endregion
    }
}
