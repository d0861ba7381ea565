using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using Crestron.DeviceDrivers.EntityModel.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace SOLNOTEC.SDK
{
    /// <summary>
    /// Reflection conversions between .NET values (entity data types marked <c>[EntityDataType]</c> / <c>[EntityProperty]</c>,
    /// enums as camel-cased names, collections, dictionaries, nullables) and <see cref="DriverEntityValue"/>s.
    /// </summary>
    public static class SOLNOTECEntityConvert
    {
        #region Types and names

        /// <summary>"CoverState" → "coverState": how names and enum values appear on the entity.</summary>
        public static string camelCase(string s)
        {
            return string.IsNullOrEmpty(s) ? s : char.ToLowerInvariant(s[0]) + s.Substring(1);
        }

        /// <summary>The entity type id: the <c>[EntityDataType]</c> id, else the camel-cased type name.</summary>
        public static string typeId(Type t)
        {
            return t.GetCustomAttribute<EntityDataTypeAttribute>()?.Id ?? camelCase(t.Name);
        }

        /// <summary>The element type of an array or collection (the value type of a dictionary), else null.</summary>
        public static Type itemType(Type t)
        {
            if (t == typeof(string)) return null;
            if (t.IsArray) return t.GetElementType();
            return (generic(t, typeof(IDictionary<,>)) ?? generic(t, typeof(IEnumerable<>)))?.GetGenericArguments().Last();
        }

        /// <summary>True for types that become object type definitions (not primitives, strings, enums, collections or values).</summary>
        public static bool isObject(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return !(t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(object) || t == typeof(DriverEntityValue) || itemType(t) != null);
        }

        /// <summary>The entity properties of a type by entity name: its <c>[EntityProperty]</c> properties, else all public ones.</summary>
        public static IEnumerable<KeyValuePair<string, MemberInfo>> members(Type t)
        {
            PropertyInfo[] all = t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
            PropertyInfo[] marked = all.Where(p => p.GetCustomAttribute<EntityPropertyAttribute>(true) != null).ToArray();
            return (marked.Length > 0 ? marked : all)
                .Select(p => new KeyValuePair<string, MemberInfo>(p.GetCustomAttribute<EntityPropertyAttribute>(true)?.Id ?? camelCase(p.Name), p));
        }

        public static Type memberType(MemberInfo m)
        {
            return (m as PropertyInfo)?.PropertyType ?? ((FieldInfo)m).FieldType;
        }

        /// <summary>The type registered under <paramref name="id"/>, or null.</summary>
        public static EntityTypeInstance find(EntityTypeLookup lookup, string id)
        {
            return lookup?.Find(id);
        }

        public static EntityTypeLookup lookupFor(ICPLLCOwner owner)
        {
            return owner.Entity?.TypeLookup;
        }

        /// <summary>Classifies a type for an entity property definition (type references for enums and object types).</summary>
        public static void describe(Type type, out DriverEntityValueType valueType, out DriverEntityValueType valueItemType, out string typeRef, out string itemTypeRef)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            Type item = itemType(t);
            valueItemType = default(DriverEntityValueType);
            itemTypeRef = null;
            typeRef = t.IsEnum || isObject(t) ? typeId(t) : null;
            if (item != null)
            {
                describe(item, out valueItemType, out _, out itemTypeRef, out _);
                valueType = generic(t, typeof(IDictionary<,>)) != null ? DriverEntityValueType.Object : DriverEntityValueType.Array;
            }
            else if (t == typeof(bool))
                valueType = DriverEntityValueType.Boolean;
            else if (t.IsEnum || t == typeof(string) || t == typeof(char))
                valueType = DriverEntityValueType.String;
            else if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
                valueType = DriverEntityValueType.Number;
            else
                valueType = t.IsPrimitive ? DriverEntityValueType.Integer : DriverEntityValueType.Object;
        }

        #endregion

        #region Conversions

        /// <summary>.NET value → entity value.</summary>
        public static DriverEntityValue toObjectValue(object o, Type type, EntityTypeLookup lookup)
        {
            return DriverEntityValue.FromObject(o);
        }

        /// <summary>Entity value → value of <paramref name="type"/> (null when uninitialized).</summary>
        public static object fromValue(DriverEntityValue value, Type type, EntityTypeLookup lookup)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(DriverEntityValue)) return value;
            switch (value.Value)
            {
                case null:
                    return null;
                case IDictionary<string, DriverEntityValue> entries:
                    return fromDictionary(entries, t, lookup);
                case IList<DriverEntityValue> items:
                    Type item = itemType(t) ?? typeof(object);
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                    foreach (DriverEntityValue v in items) list.Add(fromValue(v, item, lookup));
                    if (!t.IsArray) return list;
                    Array array = Array.CreateInstance(item, list.Count);
                    list.CopyTo(array, 0);
                    return array;
                case string s when t.IsEnum:
                    return Enum.Parse(t, s, true);
                default:
                    return t == typeof(object) ? value.Value : t.IsEnum ? Enum.ToObject(t, value.Value) : Convert.ChangeType(value.Value, t, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>Entity property dictionary → a dictionary, or an object of <paramref name="type"/> built through its widest constructor (arguments by name) and its other settable entity properties.</summary>
        public static object fromDictionary(IDictionary<string, DriverEntityValue> value, Type type, EntityTypeLookup lookup)
        {
            if (type == typeof(object) || generic(type, typeof(IDictionary<,>)) != null)
            {
                Type item = itemType(type) ?? typeof(object);
                IDictionary d = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(string), item));
                foreach (KeyValuePair<string, DriverEntityValue> e in value) d[e.Key] = fromValue(e.Value, item, lookup);
                return d;
            }
            ConstructorInfo ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            ParameterInfo[] ps = ctor?.GetParameters() ?? new ParameterInfo[0];
            object o = ctor == null ? Activator.CreateInstance(type)
                : ctor.Invoke(ps.Select(p => value.TryGetValue(p.Name, out DriverEntityValue v) ? fromValue(v, p.ParameterType, lookup) : null).ToArray());
            foreach (KeyValuePair<string, MemberInfo> m in members(type))
                if (m.Value is PropertyInfo p && p.CanWrite && !ps.Any(q => q.Name == m.Key) && value.TryGetValue(m.Key, out DriverEntityValue v))
                    p.SetValue(o, fromValue(v, p.PropertyType, lookup));
            return o;
        }

        #endregion

        /// <summary>The closed generic <paramref name="definition"/> that <paramref name="t"/> is or implements, or null.</summary>
        private static Type generic(Type t, Type definition)
        {
            return new[] { t }.Concat(t.GetInterfaces()).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == definition);
        }
    }
}
