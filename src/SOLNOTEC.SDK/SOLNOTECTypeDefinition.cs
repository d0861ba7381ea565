/*
 * Registers entity type definitions on an owner by walking a CLR type recursively. Nullable
 * wrappers are removed, collections redirect to their element type, enums become string-valued
 * definitions listing their values, and other object types get one property per member, with each
 * member's type registered first. Ids already present are returned without being defined again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SOLNOTEC.SDK
{
    public static class SOLNOTECTypeDefinition
    {
        public static string FromType<T>(ICPLLCOwner owner, string id = null)
        {
            return FromType(owner, typeof(T), id);
        }

        /// <summary>Define and register the type and everything it reaches, returning its id (array/collection roots return their element's id and create no type).</summary>
        public static string FromType(ICPLLCOwner owner, Type type, string id = null)
        {
            // Unwraps nullables, so int? is handled as int.
            Type n = Nullable.GetUnderlyingType(type) ?? type;

            Type element = SOLNOTECEntityConvert.itemType(n);
            if (element != null)
                return FromType(owner, element);

            if (!n.IsEnum && !SOLNOTECEntityConvert.isObject(n))
                return null;

            id = id ?? SOLNOTECEntityConvert.typeId(n);
            if (owner.TypeDefinitions.ContainsKey(id) || isKnownType(owner, id))
                return id;

            if (n.IsEnum)
            {
                SOLNOTECTypeDefinition<string> enumeration = new SOLNOTECTypeDefinition<string>(owner, id, n);
                enumeration.AddEnumAvailableValues(n);
                owner.TypeDefinitions[id] = enumeration;
                enumeration.Create();
                return id;
            }

            SOLNOTECTypeDefinition<object> definition = new SOLNOTECTypeDefinition<object>(owner, id, n);
            // Registering before walking members lets a type that refers to itself hit the
            // ContainsKey check on recursion and stop instead of looping.
            owner.TypeDefinitions[id] = definition;

            foreach (KeyValuePair<string, MemberInfo> member in SOLNOTECEntityConvert.members(n))
            {
                Type t = SOLNOTECEntityConvert.memberType(member.Value);
                FromType(owner, t);
                definition.AddProperty(member.Key, t);
            }

            definition.Create();
            return id;
        }

        private static bool isKnownType(ICPLLCOwner owner, string id)
        {
            return SOLNOTECEntityConvert.find(SOLNOTECEntityConvert.lookupFor(owner), id) != null;
        }
    }
}
