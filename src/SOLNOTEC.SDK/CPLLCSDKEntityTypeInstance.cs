/*
 * Binds an entity-model type definition to an optional CLR type and converts values both ways
 * through SOLNOTECEntityConvert. With a type, incoming values become instances of it; without one,
 * the instance-building methods hand back the raw values unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;

namespace SOLNOTEC.SDK
{
    public class CPLLCSDKEntityTypeInstance : EntityTypeInstance
    {
        /// <summary>
        /// Null when built through the one-argument constructor, which makes this instance untyped.
        /// </summary>
        private readonly Type _type;

        public CPLLCSDKEntityTypeInstance(DriverEntityTypeDefinition definition)
            : this(definition, null)
        { }

        public CPLLCSDKEntityTypeInstance(DriverEntityTypeDefinition definition, Type type)
            : base(definition)
        {
            _type = type;
        }

        public override Type CorrespondingType
        {
            get { return _type; }
        }

        public override DriverEntityValue ToValue(object o, EntityTypeLookup typeLookup)
        {
            if (_type == null && o is DriverEntityValue)
                return (DriverEntityValue)o;
            // When _type is null, o's runtime type drives the conversion; a null o then passes a
            // null type along.
            return SOLNOTECEntityConvert.toObjectValue(o, _type ?? o?.GetType(), typeLookup);
        }

        public override object InstanceFromValue(DriverEntityValue value, EntityTypeLookup typeLookup)
        {
            if (_type == null)
                return value;
            return SOLNOTECEntityConvert.fromValue(value, _type, typeLookup);
        }

        public override object InstanceDictionaryFromValueDictionary(IDictionary<string, DriverEntityValue> value, EntityTypeLookup typeLookup)
        {
            if (_type == null)
                return value;
            return SOLNOTECEntityConvert.fromDictionary(value, _type, typeLookup);
        }

        public override object InstanceCollectionFromValueCollection(ICollection<DriverEntityValue> value, EntityTypeLookup typeLookup)
        {
            if (_type == null)
                return value;
            // Builds a List of _type by reflection so callers get a typed list, converting each
            // item in the collection's enumeration order.
            IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(_type));
            foreach (DriverEntityValue item in value)
                list.Add(SOLNOTECEntityConvert.fromValue(item, _type, typeLookup));
            return list;
        }
    }
}
