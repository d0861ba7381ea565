/*
 * Carries the outcome of adding a user as an entity data type: the user id and an error code.
 * Because both setters are private, the constructor fixes both values and an instance reads the
 * same for its whole life.
 */
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    [EntityDataType(Id = "entryUserManagement:AddUserResult")]
    public class EntryUserManagementAddUserResult
    {
        private string userId;

        private EntryUserManagementErrorCode errorCode;

        /// <summary>
        /// Stores both arguments as given, with no check, so a null user id stays null next to
        /// whatever error code was passed.
        /// </summary>
        public EntryUserManagementAddUserResult(string userId, EntryUserManagementErrorCode errorCode)
        {
            this.UserId = userId;
            this.ErrorCode = errorCode;
        }
        [EntityPropertyAttribute]
        public string UserId
        {
            get
            {
                return this.userId;
            }

            private set
            {
                this.userId = value;
            }
        }
        [EntityPropertyAttribute]
        public EntryUserManagementErrorCode ErrorCode
        {
            get
            {
                return this.errorCode;
            }

            private set
            {
                this.errorCode = value;
            }
        }
    }
}
