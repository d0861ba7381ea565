/*
 * Describes a repeating weekly access window: the days it applies to and a start and a stop time
 * counted in minutes. Values are set only in the constructor, but ActiveDays hands out the same
 * collection object it was given, so its contents can still change after construction.
 */
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using System;
using System.Collections.Generic;

namespace SOLNOTEC.SDK.Definitions
{

    [EntityDataType(Id = "entryUserManagement:WeeklyAccessTime")]
    public class EntryUserManagementWeeklyAccessTime
    {
        private ICollection<DayOfWeek> activeDays;

        private Int64 startTimeInMinutes;

        private Int64 stopTimeInMinutes;

        /// <summary>
        /// Both minute values are stored as given, with no range or order check. The day collection
        /// is kept by reference, so a caller that later adds a day to its own collection changes
        /// this object too.
        /// </summary>
        public EntryUserManagementWeeklyAccessTime(ICollection<DayOfWeek> activeDays, Int64 startTimeInMinutes, Int64 stopTimeInMinutes)
        {
            this.ActiveDays = activeDays;
            this.StartTimeInMinutes = startTimeInMinutes;
            this.StopTimeInMinutes = stopTimeInMinutes;
        }
        [EntityPropertyAttribute()]
        public ICollection<DayOfWeek> ActiveDays
        {
            get
            {
                return this.activeDays;
            }

            private set
            {
                this.activeDays = value;
            }
        }
        [EntityPropertyAttribute()]
        public Int64 StartTimeInMinutes
        {
            get
            {
                return this.startTimeInMinutes;
            }

            private set
            {
                this.startTimeInMinutes = value;
            }
        }
        [EntityPropertyAttribute()]
        public Int64 StopTimeInMinutes
        {
            get
            {
                return this.stopTimeInMinutes;
            }

            private set
            {
                this.stopTimeInMinutes = value;
            }
        }
    }
}
