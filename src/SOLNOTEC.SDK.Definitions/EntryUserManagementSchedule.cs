/*
 * Bundles one access schedule for an entry user: an access type, a weekly time window and a
 * start/stop time interval. The constructor is the only place these three values are set, because
 * every setter is private, and the entity model reads them through the attributed getters.
 */
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    [EntityDataType(Id = "entryUserManagement:Schedule")]
    public class EntryUserManagementSchedule
    {
        private EntryUserManagementAccessType accessType;

        private EntryUserManagementWeeklyAccessTime weeklyAccessSchedule;

        private EntryUserManagementTimeInterval timeInterval;

        /// <summary>
        /// Keeps the weekly schedule and interval objects by reference rather than copying them.
        /// Either may be null, and nothing here relates which of them is filled to the access type.
        /// </summary>
        public EntryUserManagementSchedule(EntryUserManagementAccessType accessType, EntryUserManagementWeeklyAccessTime weeklyAccessSchedule, EntryUserManagementTimeInterval timeInterval)
        {
            this.AccessType = accessType;
            this.WeeklyAccessSchedule = weeklyAccessSchedule;
            this.TimeInterval = timeInterval;
        }
        [EntityPropertyAttribute()]
        public EntryUserManagementAccessType AccessType
        {
            get
            {
                return this.accessType;
            }

            private set
            {
                this.accessType = value;
            }
        }
        [EntityPropertyAttribute()]
        public EntryUserManagementWeeklyAccessTime WeeklyAccessSchedule
        {
            get
            {
                return this.weeklyAccessSchedule;
            }

            private set
            {
                this.weeklyAccessSchedule = value;
            }
        }
        [EntityPropertyAttribute()]
        public EntryUserManagementTimeInterval TimeInterval
        {
            get
            {
                return this.timeInterval;
            }

            private set
            {
                this.timeInterval = value;
            }
        }
    }
}
