using Crestron.DeviceDrivers.EntityModel.Data;

namespace SOLNOTEC.SDK
{
    /// <summary>
    /// An entity property of type <typeparamref name="T"/> on the owner's entity.
    /// </summary>
    public class SOLNOTECProperty<T> : SOLNOTECPropertyBase
    {
        #region Constructor

        /// <summary>
        /// Creates and registers the property <paramref name="Name"/> on <paramref name="Core"/>. The type reference, range and
        /// relative-range property names, units and available values describe it on the entity (its property definition).
        /// </summary>
        public SOLNOTECProperty(ICPLLCOwner Core, string Name, string rangeSource = null, string typeRef = null, string units = null, string availableValues = null,
            bool state = false, bool alive = true, bool editable = false, object associatedValue = null, string relativeRange = null, string displayName = null)
            : base(Core, Name, typeof(T), default(T))
        {
            Core.Entity.PropertyDefinitions[Name] = new DriverEntityPropertyDefinition(typeRef, null, rangeSource, relativeRange, units, availableValues);
        }

        #endregion

        #region Members

        /// <summary>The current value (default until set); setting it notifies the entity.</summary>
        public new T Value
        {
            get
            {
                return base.Value is T value ? value : default(T);
            }

            set
            {
                base.Value = value;
            }
        }

        #endregion
    }
}
