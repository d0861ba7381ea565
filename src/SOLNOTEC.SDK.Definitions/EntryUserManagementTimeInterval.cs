/*
 * Holds a start time and a stop time as plain strings for the entity model, set once in the
 * constructor through private setters.
 */
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    [EntityDataType(Id = "entryUserManagement:TimeInterval")]
    public class EntryUserManagementTimeInterval
    {
        private string startTime;

        private string stopTime;

        /// <summary>
        /// Both strings are stored unparsed and unchecked, so their format, and whether start comes
        /// before stop, are left to whoever reads them.
        /// </summary>
        public EntryUserManagementTimeInterval(string startTime, string stopTime)
        {
            this.StartTime = startTime;
            this.StopTime = stopTime;
        }
        [EntityPropertyAttribute()]
        public string StartTime
        {
            get
            {
                return this.startTime;
            }

            private set
            {
                this.startTime = value;
            }
        }
        [EntityPropertyAttribute()]
        public string StopTime
        {
            get
            {
                return this.stopTime;
            }

            private set
            {
                this.stopTime = value;
            }
        }
    }
}
