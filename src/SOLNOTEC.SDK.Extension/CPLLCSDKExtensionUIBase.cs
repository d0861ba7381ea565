/*
 * Holds one UI control's owner, settings, device, type and numeric id, and derives from them the
 * instance id, the unique name used to build entity property names, and a display name. The
 * virtual lifecycle methods mostly do nothing here; establishProperties and updateUI create and
 * write the visible/enabled properties when the flags allow. The helpers put properties, actions
 * and events into the owner's registries and unregister them from its entity, and saved values go
 * through the owner's Configuration. Every helper reads the owner, so setOwner or assert(owner)
 * has to run first.
 */
namespace SOLNOTEC.SDK.Extension
{
    using Crestron.DeviceDrivers.EntityModel.Data;

    using SOLNOTEC.BaseClass;

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base of every UI extension: owner, settings and naming, the lifecycle virtuals, and helpers that put
    /// properties, sequence actions, events and saved values on the owner's entity.
    /// </summary>
    public class CPLLCSDKExtensionUIBase : IDisposable
    {
        /// <summary>
        /// Read by every property, action, event and saved-value helper without a null check; only
        /// isActive, onConsole and the Entity lookups tolerate null.
        /// </summary>
        private ICPLLCOwner _owner;
        private CPLLCSDKDeviceSettings _settings;
        private SOLNOTECBaseDevice _device;
        private string _type = string.Empty;
        private string _coverType = string.Empty;
        /// <summary>
        /// The numeric part of Id and solnotecName: with Prefix "A" and id 3, Id is "A3".
        /// </summary>
        private int _id;
        /// <summary>
        /// One counter behind setCount/getCount and the Number property alike.
        /// </summary>
        private int _count;
        /// <summary>
        /// Set only by Link; it turns the console on even when the owner is not testing.
        /// </summary>
        private bool _testing;
        private bool _deviceEvent;
        private bool _uiInitialized;
        private Action<string> _onConsole;

        #region Owner, settings and naming

        public void setOwner(ICPLLCOwner owner) => this._owner = owner;

        public ICPLLCOwner getOwner() => this._owner;

        public void setSettings(CPLLCSDKDeviceSettings settings) => this._settings = settings;

        public CPLLCSDKDeviceSettings getSettings() => this._settings;

        public void setBaseDevice(SOLNOTECBaseDevice device) => this._device = device;

        public void setDevice(SOLNOTECBaseDevice device) => this._device = device;

        /// <summary>
        /// Null becomes an empty string, so getType never returns null.
        /// </summary>
        public void setType(string type) => this._type = type ?? string.Empty;

        public string getType() => this._type;

        public void setCodeType(string type) => this.setType(type);

        public string codeTypeToName() => this._type;

        public void setCoverType(string coverType) => this._coverType = coverType ?? string.Empty;

        /// <summary>Prefix of custom action ids.</summary>
        public string getCA() => this.Id;

        public void setId(int id) => this._id = id;

        public void setCodeId(int id) => this._id = id;

        public int getCodeId() => this._id;

        public string Prefix { get; set; } = string.Empty;

        /// <summary>Instance id (prefix and numeric id), also the UI element id.</summary>
        public string Id => this.Prefix + this._id;

        /// <summary>Unique instance name, used to build entity property names.</summary>
        public string solnotecName => CPLLCSDKUIX.uiRemoveSpaces($"{this.Prefix}{this._type}{this._id}");

        /// <summary>Display name: the type under the cover type's group.</summary>
        public string getName() => friendlyName(this._coverType, this._type);

        public void setCount(int count) => this._count = count;

        public int getCount() => this._count;

        public int Number { get => this._count; set => this._count = value; }

        /// <summary>
        /// Unlike setOwner, this rejects null with ArgumentNullException instead of storing it.
        /// </summary>
        public void assert(ICPLLCOwner owner) => this.setOwner(owner ?? throw new ArgumentNullException(nameof(owner)));

        public void assert(CPLLCSDKDeviceSettings settings) => this.setSettings(settings);

        public void assert(string type) => this.setType(type);

        public void assert(int id) => this.setId(id);

        /// <summary>Display name with a group prefix ("group/text").</summary>
        public static string friendlyName(string group, string text) => string.IsNullOrEmpty(group) ? text : $"{group}/{text}";

        #endregion

        #region Options and state

        public bool hasVisible { get; set; } = true;

        public bool hasEnable { get; set; } = true;

        public bool hasSequence { get; set; } = true;

        public bool hasEvent { get; set; } = true;

        public bool hasSave { get; set; } = true;

        public bool useGroup { get; set; } = true;

        /// <summary>Actions reach the device only while the owner is licensed and enabled.</summary>
        public bool isActive => this._owner != null && this._owner.isLicensed && this._owner.isEnabled;

        /// <summary>This driver always runs on the Crestron Home SDK (no SIMPL properties).</summary>
        public bool isSDK() => true;

        public void setDeviceEvent(bool value) => this._deviceEvent = value;

        public bool getDeviceEvent() => this._deviceEvent;

        public void setEventsEstablished(bool value) => this._deviceEvent = value;

        public void setUIInitialized(bool value) => this._uiInitialized = value;

        public bool getUIInitialized() => this._uiInitialized;

        public bool isUIInitialized() => this._uiInitialized;

        #endregion

        #region Console

        /// <summary>Console sink; null unless testing.</summary>
        public Action<string> onConsole
        {
            // The sink is returned when Link was called with isTesting true, when the owner is
            // testing, or when no owner is set yet (the ?? true); otherwise null, so every
            // onConsole?.Invoke is skipped.
            get => (this._testing || (this._owner?.isTesting ?? true)) ? this._onConsole : null;
            set => this._onConsole = value;
        }

        /// <summary>The ungated console delegate, to hand to children.</summary>
        public Action<string> consoleLogger => this._onConsole;

        public Action<string> consoleWrite => this._onConsole;

        public Action<string> writeConsole => this._onConsole;

        public Action<string, Exception> onException { get; set; }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Nothing to release here; derived controls override it.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Only records the testing flag; an override that skips base.Link loses it.
        /// </summary>
        public virtual void Link(bool isTesting = false)
        {
            this._testing = isTesting;
        }

        public virtual void establishAttributes()
        {
        }

        public virtual void retrieveAttributes()
        {
        }

        /// <summary>Creates the visible/enabled properties when the control has them.</summary>
        public virtual void establishProperties()
        {
            if (this.hasVisible)
            {
                // Both start true, so a new control is shown and usable until updateUI writes
                // otherwise.
                this.addProperty<bool>(this.prVisible).Value = true;
            }
            if (this.hasEnable)
            {
                this.addProperty<bool>(this.prEnable).Value = true;
            }
        }

        public virtual void establishActions()
        {
        }

        public virtual void establishEvents()
        {
        }

        /// <summary>
        /// Derived controls return their UI line; the base contributes no markup and ignores
        /// indent.
        /// </summary>
        public virtual string createUI(int indent = 15) => string.Empty;

        public virtual void initializeUI()
        {
        }

        public virtual void updateDeviceValues()
        {
        }

        /// <summary>Writes the visible/enabled properties.</summary>
        public virtual void updateUI(bool visible = true, bool enabled = true)
        {
            if (this.hasVisible)
            {
                // setProperty skips names that are not in Properties, so this is harmless after
                // removeProperty.
                this.setProperty(this.prVisible, visible);
            }
            if (this.hasEnable)
            {
                this.setProperty(this.prEnable, enabled);
            }
        }

        #endregion

        #region Saved values

        /// <summary>
        /// Values are kept in the owner's Configuration; storeSaved hands it onException to report
        /// a failed store.
        /// </summary>
        public void addSaved<T>(string key, T value) => this._owner.Configuration.addSaved<T>(key, value);

        public T getSaved<T>(string key, T def) => this._owner.Configuration.getSaved<T>(key, def);

        public void storeSaved<T>(string key, T value) => this._owner.Configuration.storeSaved<T>(key, value, this.onException);

        #endregion

        #region Properties

        /// <summary>
        /// With solnotecName "Slider1" this is "Slider1.visible", the same name uiCommon binds to
        /// the UI.
        /// </summary>
        public string prVisible => this.solnotecName + ".visible";

        public string prEnable => this.solnotecName + ".enabled";

        /// <summary>Common UI attributes of the control line (visible/enabled bindings).</summary>
        public string uiCommon() =>
            (this.hasVisible ? CPLLCSDKUIX.uiVisible(this.prVisible) : string.Empty) + (this.hasEnable ? CPLLCSDKUIX.uiEnabled(this.prEnable) : string.Empty);

        /// <summary>Creates an entity property (it registers itself in the owner's Properties).</summary>
        public SOLNOTECProperty<T> addProperty<T>(string name, string rangeProperty = null, string relativeRange = null)
        {
            onConsole?.Invoke($"{this.Id} {this._type} Add property {name}");
            return new SOLNOTECProperty<T>(this._owner, name, rangeSource: rangeProperty, relativeRange: relativeRange);
        }

        /// <summary>Sets a property value; properties that do not exist are skipped.</summary>
        public void setProperty<T>(string name, T value)
        {
            // A missing name is skipped silently, with no console line or exception.
            if (this._owner.Properties.TryGetValue(name, out SOLNOTECPropertyBase property))
            {
                property.Value = value;
            }
        }

        public void removeProperty(string name)
        {
            // The dictionary entry always goes; the entity registration is dropped only when the
            // owner has an Entity.
            this._owner.Properties.Remove(name);
            this._owner.Entity?.UnregisterProperty(name);
        }

        #endregion

        #region Actions

        /// <summary>Adds a parameterless sequence action; the handler runs only while licensed (enable must work while disabled).</summary>
        public void addSequenceAction(string id, string name, Action handler)
        {
            // The licence is read each time the action runs, so a later licence change takes
            // effect; isEnabled is not checked here, unlike runActive.
            this.newAction(id, name, a => { }).onExecuted += (n, p) => { if (this.getOwner().isLicensed) handler(); };
        }

        /// <summary>Adds a sequence action with one parameter.</summary>
        public void addSequenceAction<T>(string id, string name, string paramName, Action<T> handler, string typeName, string rangeProperty, string availableValuesProperty)
        {
            onConsole?.Invoke($"{this.Id} {this._type} Add action {id} ({paramName}: {typeName})");
            this.newAction(id, name, a => a.AddParameter<T>(paramName, rangeProperty, availableValues: availableValuesProperty))
                .onExecuted += (n, p) => this.runActive(id, () => handler(param<T>(p, paramName, default)));
        }

        /// <summary>Adds a sequence action with two parameters; the second may be left out (default param2Default).</summary>
        public void addSequenceAction<T1, T2>(string id, string name, string param1, string param2, Action<T1, T2> handler, long param2Default, string availableValues1, string range2)
        {
            // The default is converted once, while the action is built, so a T2 that
            // Convert.ChangeType cannot make from a long throws here rather than on execution.
            T2 def = (T2)Convert.ChangeType(param2Default, typeof(T2));
            this.newAction(id, name, a =>
            {
                a.AddParameter<T1>(param1, availableValues: availableValues1);
                // Marked optional and nullable, so the command may come without it; param then
                // returns def, the converted param2Default.
                a.AddParameter<T2>(param2, range2, optional: true, nullable: true);
            }).onExecuted += (n, p) => this.runActive(id, () => handler(param<T1>(p, param1, default), param<T2>(p, param2, def)));
        }

        /// <summary>Name of the command that sets a property from the UI.</summary>
        public string setCommand(string propertyName) => "set" + propertyName;

        /// <summary>Adds the command that sets a property from the UI.</summary>
        public void addSetAction<T>(string propertyName, Action<T> handler)
        {
            string id = this.setCommand(propertyName);
            // The range comes from the definition of the property of the same name, and is null
            // when the entity has no such definition.
            this.newAction(id, id, a => a.AddParameter<T>("value", this._owner.Entity.PropertyDefinitions.GetValueOrDefault(propertyName)?.RangeProperty))
                .onExecuted += (n, p) => this.runActive(id, () => handler(param<T>(p, "value", default)));
        }

        public void removeAction(string id)
        {
            this._owner.Actions.Remove(id);
            this._owner.Entity?.UnregisterCommand(id);
        }

        private SOLNOTECAction newAction(string id, string name, Action<SOLNOTECAction> parameters)
        {
            // Removing first makes a second establish replace the action, both in Actions and on
            // the entity, instead of adding it twice.
            this.removeAction(id);
            SOLNOTECAction action = new SOLNOTECAction(this._owner, id, name);
            parameters(action);
            action.Create();
            return action;
        }

        private void runActive(string id, Action run)
        {
            onConsole?.Invoke($"{this.Id} {this._type} Action {id} isActive: {this.isActive}");
            // isActive needs both licensed and enabled; otherwise the command is dropped with only
            // this console line to show it.
            if (this.isActive)
            {
                run();
            }
        }

        /// <summary>
        /// Falls back to def when the parameter is absent or arrived uninitialized, e.g. an omitted
        /// optional second parameter.
        /// </summary>
        private static T param<T>(IDictionary<string, DriverEntityValue> parameters, string name, T def) =>
            parameters.TryGetValue(name, out DriverEntityValue v) && v.ValueType != DriverEntityValueType.Uninitialized ? v.GetValue<T>() : def;

        #endregion

        #region Events

        public void addEvent(string id, string label)
        {
            // Removing first lets repeated establishEvents calls replace the event rather than
            // duplicate it.
            SOLNOTECEvent.Remove(this._owner, id);
            new SOLNOTECEvent(this._owner, id, label);
        }

        public void removeEvent(string id) => SOLNOTECEvent.Remove(this._owner, id);

        public void raiseEvent(string id)
        {
            onConsole?.Invoke($"{this.Id} {this._type} Raise event {id}");
            // Raising an id that was never added, or was removed, does nothing.
            if (this._owner.Events.TryGetValue(id, out SOLNOTECEvent e))
            {
                e.Trigger();
            }
        }

        #endregion
    }
}
