/*
 * Builds a named entity type definition for the type parameter T and registers it on the owning
 * device's entity. A caller constructs it with an owner and a name, adds property definitions with
 * AddProperty and allowed values with AddAvailableValues or AddEnumAvailableValues, then calls
 * Create. Create copies the collected lists into a DriverEntityTypeDefinition and registers it
 * under Name through AddTypeReference, and Remove drops that registration by the same name. The
 * owner's isTesting flag controls console logging, and the owner's Entity, captured at
 * construction, is where Create and Remove act.
 */
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.SDK
{
    public class SOLNOTECTypeDefinition<T> : ICPLLCTypeDefinition
    {
        private Action<string> _onConsole;
        public Action<string, Exception> onException = null;
        public Action<string, IDictionary<string, DriverEntityValue>> onExecuted = null;
        private string _name;
        /// <summary>
        /// Entity that receives the type reference. It is taken from the owner's Entity in the
        /// constructor and changes afterwards only through setParent, not through setParentDevice.
        /// </summary>
        private ReflectedAttributeDriverEntity parent;
        private ICPLLCOwner parentDevice;
        private DelegateCommandInstance commandInstance;
        private Type type;
        /// <summary>
        /// Ordered name/definition pairs. A list accepts duplicate names, so duplicates only
        /// surface when Create turns the list into a dictionary.
        /// </summary>
        private List<KeyValuePair<string, DriverEntityPropertyDefinition>> properties;
        private List<DriverEntityAvailableValue> availableValues;
        /// <summary>
        /// Leaves owner, name and both lists unset. The lists have to be supplied through
        /// _properties and _availableValues before values are added or Create runs.
        /// </summary>
        public SOLNOTECTypeDefinition() { }

        public SOLNOTECTypeDefinition(ICPLLCOwner owner, string name) : this(owner, name, null) { }

        /// <summary>
        /// Reads owner.Entity at once, so owner must not be null. Type may be null, as the
        /// two-argument constructor passes, and is handed unchanged to the type instance in Create.
        /// </summary>
        public SOLNOTECTypeDefinition(ICPLLCOwner owner, string name, Type type)
        {
            this.parentDevice = owner;
            this.Name = name;
            this.parent = parentDevice.Entity;
            this.type = type;
            this.properties = new List<KeyValuePair<string, DriverEntityPropertyDefinition>>();
            this.availableValues = new List<DriverEntityAvailableValue>();
        }
        public Action<string> onConsole
        {
            get
            {
                // Logging is suppressed only when an owner exists and its isTesting is false. With
                // no owner the null-coalescing gives true, the negation gives false, and the
                // callback is returned; with isTesting true the callback is returned as well.
                if (!(parentDevice?.isTesting ?? true)) return null;
                return _onConsole;
            }
            set
            {
                this._onConsole = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        internal ReflectedAttributeDriverEntity getParent()
        {
            return parent;
        }

        internal void setParent(ReflectedAttributeDriverEntity parent)
        {
            this.parent = parent;
        }

        internal ICPLLCOwner getParentDevice()
        {
            return parentDevice;
        }

        internal void setParentDevice(ICPLLCOwner parentDevice)
        {
            this.parentDevice = parentDevice;
        }

        internal DelegateCommandInstance getCommandInstance()
        {
            return commandInstance;
        }

        internal void setCommandInstance(DelegateCommandInstance commandInstance)
        {
            this.commandInstance = commandInstance;
        }

        internal Type getType()
        {
            return type;
        }

        internal void setType(Type type)
        {
            this.type = type;
        }

        public List<KeyValuePair<string, DriverEntityPropertyDefinition>> _properties
        {
            get
            {
                return properties;
            }

            set
            {
                properties = value;
            }
        }

        public List<DriverEntityAvailableValue> _availableValues
        {
            get
            {
                return availableValues;
            }

            set
            {
                availableValues = value;
            }
        }

        public override string ToString()
        {
            return "SOLNOTEC.SDK.SOLNOTECTypeDefinition[\"" + Name + "\"]";
        }


        public void AddEnumAvailableValues<T1>()
        {
            this.onConsole?.Invoke("[SOLNOTECTypeDefinition(" + this.Name + ")]: AddEnumAvailableValues() running...");
            this.AddEnumAvailableValues(typeof(T1));
        }

        public void AddEnumAvailableValues(Type enumType)
        {
            this.onConsole?.Invoke("[SOLNOTECTypeDefinition(" + this.Name + ")]: AddEnumAvailableValues(" + enumType.Name);
            // Enum.GetNames returns the declared member names sorted by their underlying values,
            // and throws ArgumentException if enumType is not an enum.
            this.AddAvailableValues(Enum.GetNames(enumType).ToList());
        }

        public void AddAvailableValues(List<string> availableValues)
        {
            this.onConsole?.Invoke("[SOLNOTECTypeDefinition(" + this.Name + ")]: AddAvailableValues() running...");
            foreach (string value in availableValues)
            {
                // The converted name becomes the stored value, while the unconverted name is kept
                // as the display text, so each entry shows the name as written but stores whatever
                // camelCase returns.
                string realValue = SOLNOTECEntityConvert.camelCase(value);
                DriverEntityLocalizedString displayProperty = new DriverEntityLocalizedString(value, null);

                DriverEntityAvailableValue newValue = new DriverEntityAvailableValue(realValue, displayProperty: displayProperty);
                // Values are appended, so calling this twice adds duplicates. The list order is
                // the order Create passes on.
                this._availableValues.Add(newValue);
            }
        }

        public void AddProperty(string name, string typeRef)
        {
            this.onConsole?.Invoke("[SOLNOTECTypeDefinition(" + this.Name + ").AddProperty]: Adding property " + name + " of type " + typeRef);
            if (this._properties == null)
            {
                this._properties = new List<KeyValuePair<string, DriverEntityPropertyDefinition>>();
            }

            // Only a type reference is set here, with no anonymous type, so the property's type
            // comes solely from typeRef.
            DriverEntityPropertyDefinition driverEntityPropertyDefinition = new DriverEntityPropertyDefinition(typeRef: typeRef);
            this._properties.Add(new KeyValuePair<string, DriverEntityPropertyDefinition>(name, driverEntityPropertyDefinition));
        }

        public void AddProperty<T1>(string name, string typeRef = null, string itemTypeRef = null, string rangeProperty = null, string relativeRange = null, string availableValues = null, string units = null)
        {
            // Forwards to the Type overload with typeof(T1), so the generic and Type forms behave
            // the same.
            this.AddProperty(name, typeof(T1), typeRef, itemTypeRef, rangeProperty, relativeRange, availableValues, units);
        }
        public void AddProperty(string name, Type type, string typeRef = null, string itemTypeRef = null, string rangeProperty = null, string relativeRange = null, string availableValues = null, string units = null)
        {
            this.onConsole?.Invoke("[SOLNOTECTypeDefinition(" + this.Name + ").AddProperty]: Adding property " + name + " of type " + type.Name);
            if (this._properties == null)
            {
                this._properties = new List<KeyValuePair<string, DriverEntityPropertyDefinition>>();
            }

            /// determine valueType of property
            SOLNOTECEntityConvert.describe(type, out DriverEntityValueType valueType, out DriverEntityValueType valueItemType, out string foundTypeRef, out string foundItemTypeRef);

            // Explicit arguments take precedence over what describe found. For example, a typeRef
            // passed by the caller replaces the one describe reported, and a null argument falls
            // back to the found value.
            typeRef = typeRef ?? foundTypeRef;
            itemTypeRef = itemTypeRef ?? foundItemTypeRef;
            // An anonymous inline type is built only when no type reference exists at all. It
            // carries the value type, item type, item type reference and units, so units end up
            // both on the property and inside that anonymous type.
            DriverEntityTypeDefinition anonymousTypeDefinition = typeRef != null
                ? null
                : new DriverEntityTypeDefinition(valueType, valueItemType, itemTypeRef, null, units);

            /// create property
            DriverEntityPropertyDefinition driverEntityPropertyDefinition = new DriverEntityPropertyDefinition(
                typeRef: typeRef,
                anonymousType: anonymousTypeDefinition,
                rangeProperty: rangeProperty,
                relativeRange: relativeRange,
                units: units,
                availableValues: availableValues
            );
            this._properties.Add(new KeyValuePair<string, DriverEntityPropertyDefinition>(name, driverEntityPropertyDefinition));

            this.onConsole?.Invoke($"SOLNOTEC.SDK.SOLNOTECTypeDefinition[{Name}]::AddProperty() -> Property: {name}, ValueType: {valueType}, ValueItemType: {valueItemType}, TypeRef: {typeRef}, ItemTypeRef {itemTypeRef}");
        }


        public void Create()
        {
            this.onConsole?.Invoke("[SOLNOTECTypeDefinition(" + this.Name + ")]: Create() running...");

            // Empty collections are sent as null rather than as empty collections. ToDictionary
            // copies the pairs into a new dictionary and throws ArgumentException if a property
            // name was added twice, so each name must be unique.
            IDictionary<string, DriverEntityPropertyDefinition> driverEntityTypeDefinitionProperties = this._properties.Count == 0
                ? null
                : this._properties?.ToDictionary(pair => pair.Key, pair => pair.Value);

            // ToList makes a new list, so values added after Create do not reach the definition
            // already built.
            IList<DriverEntityAvailableValue> availableValues = this._availableValues.Count == 0
                ? null
                : this._availableValues?.ToList();

            // The outer value type is derived from T through SOLNOTECGetType, with the owning
            // device passed along. The item value type is left at its default, and the item type
            // reference and units are null.
            PropertyTypes type = SOLNOTECGetType.getPropertyType<T>();
            CPLLCSDKEntityTypeInstance typeInstance = new CPLLCSDKEntityTypeInstance(
                new DriverEntityTypeDefinition(SOLNOTECGetType.getDriverEntityValueType<T>(this.getParentDevice(), type), default(DriverEntityValueType), null, null, null, availableValues, driverEntityTypeDefinitionProperties), this.getType()
            );

            // Registration happens under Name, so Remove has to see the same Name to undo it.
            // Changing Name in between makes Remove target a different entry.
            this.getParent().AddTypeReference(this.Name, typeInstance);

            this.onConsole?.Invoke("[SOLNOTECTypeDefinition(" + this.Name + ")]: Create() complete!");
        }

        public void Remove()
        {
            this.onConsole?.Invoke("[SOLNOTECTypeDefinition(" + this.Name + ")]: Remove() running...");
            // Uses the parent captured at construction or set later through setParent, the same
            // entity that Create registered on unless it was replaced in between.
            this.getParent().RemoveTypeReference(this.Name);
        }

    }
}
