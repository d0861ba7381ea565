using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SOLNOTEC.SDK
{
    /// <summary>
    /// An entity command of the owner: declared with its parameters, registered on the entity by <see cref="Create"/>,
    /// and run by the host through <see cref="onExecuted"/> and/or <see cref="onExecute"/>.
    /// </summary>
    public class SOLNOTECAction
    {
        private Action<string> _onConsole;
        public Action<string, Exception> onException = null;
        /// <summary>Called with (name, parameters) when the command executes.</summary>
        public Action<string, IDictionary<string, DriverEntityValue>> onExecuted = null;
        /// <summary>Called with (name, parameters) when the command executes; its result is the command's result.</summary>
        public Func<string, IDictionary<string, DriverEntityValue>, object> onExecute = null;
        /// <summary>Result of the current execution (set from onExecuted).</summary>
        public object returnedValue = null;
        private ReflectedAttributeDriverEntity parent;
        private ICPLLCOwner parentDevice;
        private DelegateCommandInstance commandInstance;
        private Dictionary<string, DriverEntityPropertyDefinition> parameters = new Dictionary<string, DriverEntityPropertyDefinition>();
        private Type returnType;

        #region Constructor

        /// <summary>Creates the command <paramref name="name"/> and puts it in the owner's Actions.</summary>
        public SOLNOTECAction(ICPLLCOwner owner, string name, string description = null)
        {
            this.parentDevice = owner;
            this.parent = owner.Entity;
            this.Name = name;
            owner.Actions[name] = this;
        }

        /// <summary>Creates (or replaces) the parameterless UI command <paramref name="name"/>, so that a handler is never added twice.</summary>
        public static SOLNOTECAction UI(ICPLLCOwner owner, string name)
        {
            SOLNOTECAction action = new SOLNOTECAction(owner, name);
            action.Create(false);
            return action;
        }

        /// <summary>Creates (or replaces) the UI sequence command <paramref name="name"/> with its navigation string.</summary>
        public static SOLNOTECAction SQ(ICPLLCOwner owner, string name, string navigation)
        {
            SOLNOTECAction action = new SOLNOTECAction(owner, name) { Navigation = navigation };
            action.Create(false);
            return action;
        }

        #endregion

        #region Members

        public Action<string> onConsole
        {
            get
            {
                if (!(parentDevice?.isTesting ?? true)) return null;
                return _onConsole;
            }
            set
            {
                this._onConsole = value;
            }
        }

        /// <summary>The command id.</summary>
        public string Name { get; }

        /// <summary>The navigation string of a sequence command (<see cref="SQ"/>).</summary>
        public string Navigation { get; private set; }

        public override string ToString()
        {
            return "SOLNOTEC.SDK.SOLNOTECAction[\"" + Name + "\"]";
        }

        #endregion

        #region Definition

        /// <summary>Declares a parameter of type <typeparamref name="T"/> (optional and nullable flag the speed/transition kind).</summary>
        public void AddParameter<T>(string name, string rangeProperty = null, string relativeRange = null, string typeRef = null, bool optional = false, bool nullable = false, string units = null, string availableValues = null)
        {
            SOLNOTECEntityConvert.describe(typeof(T), out DriverEntityValueType valueType, out DriverEntityValueType valueItemType, out string foundTypeRef, out string itemTypeRef);
            typeRef = typeRef ?? foundTypeRef;
            this.onConsole?.Invoke($"[SOLNOTECAction({this.Name})]: AddParameter({name}) {valueType}, typeRef:{typeRef}, range:{rangeProperty}, relativeRange:{relativeRange}, optional:{optional}, nullable:{nullable}");
            this.parameters[name] = new DriverEntityPropertyDefinition(typeRef, typeRef != null ? null : new DriverEntityTypeDefinition(valueType, valueItemType, itemTypeRef, null, units),
                rangeProperty, relativeRange, units, availableValues, optional, nullable);
        }

        /// <summary>Declares a string parameter taking the camel-cased names of <typeparamref name="TEnum"/>.</summary>
        public void AddEnumParameter<TEnum>(string name, string label) where TEnum : struct, Enum
        {
            this.onConsole?.Invoke($"[SOLNOTECAction({this.Name})]: AddEnumParameter({name}) {typeof(TEnum).Name}: {label}");
            List<DriverEntityAvailableValue> values = Enum.GetNames(typeof(TEnum))
                .Select(n => new DriverEntityAvailableValue(SOLNOTECEntityConvert.camelCase(n), new DriverEntityLocalizedString(n, null))).ToList();
            this.parameters[name] = new DriverEntityPropertyDefinition(anonymousType: new DriverEntityTypeDefinition(DriverEntityValueType.String, default(DriverEntityValueType), null, null, null, values));
        }

        /// <summary>Declares the command's return type.</summary>
        public void AddReturn<T>()
        {
            this.onConsole?.Invoke($"[SOLNOTECAction({this.Name})]: AddReturn() {typeof(T).Name}");
            this.returnType = typeof(T);
        }

        /// <summary>Registers the command on the entity; <paramref name="notify"/> also raises the entity's definition-changed event.</summary>
        public void Create(bool notify = true)
        {
            this.onConsole?.Invoke($"[SOLNOTECAction({this.Name})]: Create() parameters:{string.Join(",", this.parameters.Keys)}, returns:{this.returnType?.Name ?? "nothing"}");
            this.commandInstance = new DelegateCommandInstance(this.Name, this.execute, this.parameters, this.returnType);
            this.parent.RegisterCommand(this.commandInstance);
            if (notify)
                this.parent.RaiseDefinitionChangedEvent();
        }

        private object execute(IDictionary<string, DriverEntityValue> values)
        {
            this.onConsole?.Invoke($"[SOLNOTECAction({this.Name})]: executing with {string.Join(", ", values.Select(v => v.Key + "=" + v.Value))}");
            this.returnedValue = null;
            try
            {
                this.onExecuted?.Invoke(this.Name, values);
                if (this.onExecute != null)
                    this.returnedValue = this.onExecute(this.Name, values);
            }
            catch (Exception e)
            {
                if (this.onException == null) throw;
                this.onException("[SOLNOTECAction(" + this.Name + ")]: execute failed", e);
            }
            return this.returnedValue;
        }

        #endregion

        #region Parameter readers

        public static string getString(IDictionary<string, DriverEntityValue> values, string key) => get<string>(values, key);

        public static bool getBool(IDictionary<string, DriverEntityValue> values, string key) => get<bool>(values, key);

        public static long getLong(IDictionary<string, DriverEntityValue> values, string key) => get<long>(values, key);

        public static long? getLongNull(IDictionary<string, DriverEntityValue> values, string key) => get<long?>(values, key);

        public static double getDouble(IDictionary<string, DriverEntityValue> values, string key) => get<double>(values, key);

        public static double? getDoubleNull(IDictionary<string, DriverEntityValue> values, string key) => get<double?>(values, key);

        /// <summary>The value for a log line, "null" when missing.</summary>
        public static string getDoubleDisplay(double? value) => value?.ToString(CultureInfo.InvariantCulture) ?? "null";

        /// <summary>The value for a log line, "null" when missing.</summary>
        public static string getLongDisplay(long? value) => value?.ToString(CultureInfo.InvariantCulture) ?? "null";

        /// <summary>The parameter <paramref name="key"/> converted to <typeparamref name="T"/>; default when absent.</summary>
        private static T get<T>(IDictionary<string, DriverEntityValue> values, string key)
        {
            return values != null && values.TryGetValue(key, out DriverEntityValue value) ? value.GetValue<T>() : default(T);
        }

        #endregion
    }
}
