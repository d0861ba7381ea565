using Crestron.DeviceDrivers.SDK.EntityModel;

namespace SOLNOTEC.SDK
{
    /// <summary>
    /// An entity event of the owner, raised with <see cref="Trigger"/>.
    /// </summary>
    public class SOLNOTECEvent
    {
        private ReflectedAttributeDriverEntity parent;
        private string label;

        #region Constructor

        /// <summary>Creates the event <paramref name="name"/>, puts it in the owner's Events and registers it on the entity.</summary>
        public SOLNOTECEvent(ICPLLCOwner Core, string name, string label, bool repeatable = false, bool alive = false, bool useGroup = false)
        {
            this.parent = Core.Entity;
            this.Name = name;
            this.label = label;
            Core.Events[name] = this;
            this.parent.RegisterEvent(name);
        }

        #endregion

        #region Members

        /// <summary>The event id.</summary>
        public string Name { get; }

        /// <summary>Removes the event <paramref name="name"/> from the owner's Events and from the entity.</summary>
        public static void Remove(ICPLLCOwner Core, string name)
        {
            Core.Events.Remove(name);
            Core.Entity.UnregisterEvent(name);
        }

        /// <summary>Raises the event on the entity, with its label.</summary>
        public void Trigger()
        {
            this.parent.RaiseEvent(this.Name, this.label);
        }

        public override string ToString()
        {
            return "SOLNOTEC.SDK.SOLNOTECEvent[\"" + Name + "\"]";
        }

        #endregion
    }
}
