// Stand-in for Crestron's SDK (Crestron Home / Device Driver SDK), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace Crestron.DeviceDrivers.EntityModel
{
    // What the host hands to a driver controller when it creates it.
    public class DriverControllerCreationArgs
    {
        public DriverControllerCreationArgs(string driverDataDirectoryPath)
        {
            DriverDataDirectoryPath = driverDataDirectoryPath;
        }

        public string DriverDataDirectoryPath { get; }
    }
}

namespace Crestron.DeviceDrivers.EntityModel.Data
{
    public enum DriverEntityValueType
    {
        Uninitialized = 0,
        Boolean,
        Integer,
        Number,
        String,
        Array,
        Object
    }

    // One value: bool, long, double, string, list of values or string-keyed dictionary of values.
    public struct DriverEntityValue
    {
        private readonly object _value;

        private DriverEntityValue(DriverEntityValueType valueType, object value)
        {
            ValueType = value == null ? DriverEntityValueType.Uninitialized : valueType;
            _value = value;
        }

        public DriverEntityValue(bool value) : this(DriverEntityValueType.Boolean, value) { }

        public DriverEntityValue(long value) : this(DriverEntityValueType.Integer, value) { }

        public DriverEntityValue(double value) : this(DriverEntityValueType.Number, value) { }

        public DriverEntityValue(string value) : this(DriverEntityValueType.String, value) { }

        public DriverEntityValue(IList<DriverEntityValue> items)
            : this(DriverEntityValueType.Array, items == null ? null : new List<DriverEntityValue>(items)) { }

        public DriverEntityValue(IDictionary<string, DriverEntityValue> entries)
            : this(DriverEntityValueType.Object, entries == null ? null : new Dictionary<string, DriverEntityValue>(entries)) { }

        public DriverEntityValueType ValueType { get; }

        // bool, long, double, string, IList<DriverEntityValue>, IDictionary<string, DriverEntityValue> or null.
        public object Value => _value;

        // The value converted to T (numbers, strings, enums by name, nullable T); default(T) when uninitialized.
        public T GetValue<T>()
        {
            if (_value is T same) return same;
            if (_value == null) return default;
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target == typeof(string)) return (T)(object)ToString();
            if (target.IsEnum)
                return (T)(_value is string s ? Enum.Parse(target, s, true) : Enum.ToObject(target, Convert.ToInt64(_value, CultureInfo.InvariantCulture)));
            return (T)Convert.ChangeType(_value, target, CultureInfo.InvariantCulture);
        }

        // Builds a value from a plain object: primitives, enums (camel-cased name), dictionaries, sequences,
        // and other objects as a dictionary of their [EntityProperty] properties (all public ones if none is marked).
        public static DriverEntityValue FromObject(object value)
        {
            switch (value)
            {
                case null: return default;
                case DriverEntityValue v: return v;
                case string s: return new DriverEntityValue(s);
                case bool b: return new DriverEntityValue(b);
                case char c: return new DriverEntityValue(c.ToString());
                case Enum e: return new DriverEntityValue(CamelCase(e.ToString()));
                case sbyte or byte or short or ushort or int or uint or long or ulong:
                    return new DriverEntityValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                case float or double or decimal:
                    return new DriverEntityValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                case IDictionary d:
                    var entries = new Dictionary<string, DriverEntityValue>();
                    foreach (DictionaryEntry entry in d) entries[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = FromObject(entry.Value);
                    return new DriverEntityValue(entries);
                case IEnumerable items:
                    return new DriverEntityValue(items.Cast<object>().Select(FromObject).ToList());
            }
            PropertyInfo[] all = value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
            PropertyInfo[] marked = all.Where(p => p.GetCustomAttribute<EntityPropertyAttribute>(true) != null).ToArray();
            var fields = new Dictionary<string, DriverEntityValue>();
            foreach (PropertyInfo p in marked.Length > 0 ? marked : all)
                fields[p.GetCustomAttribute<EntityPropertyAttribute>(true)?.Id ?? CamelCase(p.Name)] = FromObject(p.GetValue(value));
            return new DriverEntityValue(fields);
        }

        internal static string CamelCase(string name) =>
            string.IsNullOrEmpty(name) ? name : char.ToLowerInvariant(name[0]) + name.Substring(1);

        // The raw string for string values; invariant text for the others; empty when uninitialized.
        public override string ToString()
        {
            switch (ValueType)
            {
                case DriverEntityValueType.Uninitialized: return string.Empty;
                case DriverEntityValueType.Boolean: return (bool)_value ? "true" : "false";
                case DriverEntityValueType.Array:
                    return "[" + string.Join(", ", ((IList<DriverEntityValue>)_value).Select(v => v.ToString())) + "]";
                case DriverEntityValueType.Object:
                    return "{" + string.Join(", ", ((IDictionary<string, DriverEntityValue>)_value).Select(p => p.Key + ": " + p.Value)) + "}";
                default: return Convert.ToString(_value, CultureInfo.InvariantCulture);
            }
        }
    }

    public class DriverEntityValueRange
    {
        public DriverEntityValueRange(double minimumInclusive, double maximumInclusive, double step)
        {
            Minimum = minimumInclusive;
            Maximum = maximumInclusive;
            StepSize = step;
        }

        public double? Minimum { get; }

        public double? Maximum { get; }

        public double StepSize { get; }
    }

    public class DriverEntityValueRelativeRange
    {
        public DriverEntityValueRelativeRange(double step)
        {
            Step = step;
        }

        public double Step { get; }
    }

    public class DriverEntityLocalizedString
    {
        public DriverEntityLocalizedString(string value, IDictionary<string, string> translations)
        {
            Value = value;
            Translations = translations;
        }

        public string Value { get; }

        public IDictionary<string, string> Translations { get; }

        public override string ToString() => Value;
    }

    public class DriverEntityAvailableValue
    {
        public DriverEntityAvailableValue(string value, DriverEntityLocalizedString displayProperty = null)
        {
            Value = value;
            DisplayProperty = displayProperty;
        }

        public string Value { get; }

        public DriverEntityLocalizedString DisplayProperty { get; }
    }

    // How a property or a parameter is described; what a host asks of it: the range, relative range, units and available values it follows, and whether a parameter is optional or nullable.
    public class DriverEntityPropertyDefinition
    {
        public DriverEntityPropertyDefinition(string typeRef = null, DriverEntityTypeDefinition anonymousType = null, string rangeProperty = null,
            string relativeRange = null, string units = null, string availableValues = null, bool isOptional = false, bool isNullable = false)
        {
            RangeProperty = rangeProperty;
            RelativeRange = relativeRange;
            Units = units;
            AvailableValues = availableValues;
            IsOptional = isOptional;
            IsNullable = isNullable;
        }

        public string RangeProperty { get; }

        public string RelativeRange { get; }

        public string Units { get; }

        public string AvailableValues { get; }

        public bool IsOptional { get; }

        public bool IsNullable { get; }
    }

    // A type description the driver hands on; nothing in the host here reads it.
    public class DriverEntityTypeDefinition
    {
        public DriverEntityTypeDefinition(DriverEntityValueType valueType, DriverEntityValueType itemValueType, string itemTypeRef, string rangeRef,
            string units, IList<DriverEntityAvailableValue> availableValues = null, IDictionary<string, DriverEntityPropertyDefinition> properties = null)
        {
        }
    }
}
