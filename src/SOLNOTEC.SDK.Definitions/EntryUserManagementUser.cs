/*
 * Describes one entry user for the entity model: id, name, enabled flag and access schedule, all
 * readable and writable after construction. A PIN is also held, but it has no entity property
 * attribute and no constructor parameter, so it can only be reached inside the assembly through
 * getPin and setPin.
 */
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using System;

namespace SOLNOTEC.SDK.Definitions
{
    [EntityDataType(Id = "entryUserManagement:User")]
    public class EntryUserManagementUser
    {
        private string userId;

        private string name;

        private string pin;

        private bool enabled;

        private EntryUserManagementSchedule accessSchedule;

        /// <summary>
        /// Writes the fields directly rather than through the setters. The PIN is not among the
        /// parameters, so it starts as null until setPin is called.
        /// </summary>
        public EntryUserManagementUser(string userId, string name, bool enabled, EntryUserManagementSchedule accessSchedule)
        {
            this.userId = userId;
            this.name = name;
            this.enabled = enabled;
            this.accessSchedule = accessSchedule;
        }
        [EntityPropertyAttribute()]
        public string UserId
        {
            get
            {
                return this.userId;
            }
            set
            {
                this.userId = value;
            }
        }
        [EntityPropertyAttribute()]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        [EntityPropertyAttribute()]
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
            }
        }
        [EntityPropertyAttribute()]
        public EntryUserManagementSchedule AccessSchedule
        {
            get
            {
                return this.accessSchedule;
            }
            set
            {
                this.accessSchedule = value;
            }
        }

        /// <summary>
        /// Internal accessor for the PIN, which is kept out of the attributed properties. Returns
        /// null if setPin was never called.
        /// </summary>
        internal String getPin()
        {
            return pin;
        }

        internal void setPin(String pin)
        {
            this.pin = pin;
        }
    }
}
