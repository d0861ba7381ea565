/*
 * Maps a .NET type to the kind the property layer uses, then maps that kind to the entity's value
 * type. getPropertyType reuses SOLNOTECEntityConvert.describe for the classification and adds its
 * own enum and dictionary cases. getDriverEntityValueType folds the kinds back: enums become
 * strings, and dictionaries and objects become Object.
 */
using Crestron.DeviceDrivers.EntityModel.Data;
using System;

namespace SOLNOTEC.SDK
{
    /// <summary>
    /// Classifies .NET types as entity value kinds.
    /// </summary>
    public static class SOLNOTECGetType
    {
        /// <summary>The kind of <typeparamref name="T"/> (nullables as their underlying type).</summary>
        public static PropertyTypes getPropertyType<T>()
        {
            Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // This check comes before describe, because describe reports an enum as a String and
            // the Enum kind would be lost.
            if (t.IsEnum) return PropertyTypes.Enum;
            SOLNOTECEntityConvert.describe(t, out DriverEntityValueType valueType, out _, out _, out _);
            switch (valueType)
            {
                case DriverEntityValueType.Boolean: return PropertyTypes.Boolean;
                case DriverEntityValueType.Integer: return PropertyTypes.Integer;
                case DriverEntityValueType.Number: return PropertyTypes.Double;
                case DriverEntityValueType.String: return PropertyTypes.String;
                case DriverEntityValueType.Array: return PropertyTypes.Collection;
                // describe returns Object both for dictionaries and for plain object types, and
                // itemType tells them apart. For example, Dictionary<string,int> has item type int
                // and gives Dictionary, while a class with no item type gives Object.
                default: return SOLNOTECEntityConvert.itemType(t) != null ? PropertyTypes.Dictionary : PropertyTypes.Object;
            }
        }

        /// <summary>The entity value type of a kind (enums are strings, dictionaries objects).</summary>
        public static DriverEntityValueType getDriverEntityValueType<T>(ICPLLCOwner owner, PropertyTypes type)
        {
            switch (type)
            {
                case PropertyTypes.Boolean: return DriverEntityValueType.Boolean;
                case PropertyTypes.Integer: return DriverEntityValueType.Integer;
                case PropertyTypes.Double: return DriverEntityValueType.Number;
                case PropertyTypes.String:
                case PropertyTypes.Enum: return DriverEntityValueType.String;
                case PropertyTypes.Collection: return DriverEntityValueType.Array;
                default: return DriverEntityValueType.Object;
            }
        }
    }
}
