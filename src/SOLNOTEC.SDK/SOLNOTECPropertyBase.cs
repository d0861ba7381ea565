using Crestron.DeviceDrivers.SDK.EntityModel;
using System;

namespace SOLNOTEC.SDK
{
    /// <summary>
    /// Non-generic base of <see cref="SOLNOTECProperty{T}"/>: one entity property of the owner, as held in <c>ICPLLCOwner.Properties</c>.
    /// </summary>
    public abstract class SOLNOTECPropertyBase
    {
        private object _value;
        private ReflectedAttributeDriverEntity parent;
        private Type type;

        #region Constructor

        /// <summary>Registers the property in the owner's Properties and on its entity, read through a getter giving the current value.</summary>
        protected SOLNOTECPropertyBase(ICPLLCOwner owner, string name, Type type, object value)
        {
            this.Name = name;
            this.parent = owner.Entity;
            this.type = type;
            this._value = value;
            owner.Properties[name] = this;
            this.parent.RegisterProperty(name, () => this._value);
        }

        #endregion

        #region Members

        /// <summary>The entity property id.</summary>
        public string Name { get; }

        /// <summary>The current value; setting it stores it and notifies the entity of the change.</summary>
        public object Value
        {
            get
            {
                return this._value;
            }

            set
            {
                this._value = value;
                this.parent.NotifyPropertyChanged(this.Name, SOLNOTECEntityConvert.toObjectValue(value, this.type, this.parent.TypeLookup));
            }
        }

        public override string ToString()
        {
            return "SOLNOTEC.SDK.SOLNOTECProperty[\"" + Name + "\"]";
        }

        #endregion
    }
}
