/*
 * Records one lock event for the entity model: the kind of event and the id of the user tied to
 * it, both fixed at construction.
 */
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    [EntityDataType(Id = "lock:Event")]
    public class LockEvent
    {
        private LockEventType eventType;

        private string associatedUserId;

        /// <summary>
        /// The user id is stored as given and may be null, which leaves the event without an
        /// associated user.
        /// </summary>
        public LockEvent(LockEventType eventType, string associatedUserId)
        {
            this.EventType = eventType;
            this.AssociatedUserId = associatedUserId;
        }
        [EntityPropertyAttribute()]
        public LockEventType EventType
        {
            get
            {
                return this.eventType;
            }

            private set
            {
                this.eventType = value;
            }
        }
        [EntityPropertyAttribute()]
        public string AssociatedUserId
        {
            get
            {
                return this.associatedUserId;
            }

            private set
            {
                this.associatedUserId = value;
            }
        }
    }
}
