/*
 * Extends the three-state device with a cover category and an entry error. Both are plain stored
 * values, set and read through properties, and nothing here ties them to each other or to the
 * inherited state.
 */
namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECCoverDevice : SOLNOTECTriStateDevice
    {
        SOLNOTECCoverCat _category;

        SOLNOTECEntryError _entryError;

        public SOLNOTECCoverDevice()
        {
        }

        public SOLNOTECCoverCat Category
        {
            get
            {
                return _category;
            }
            set
            {
                _category = value;
            }
        }

        public SOLNOTECEntryError entryError
        {
            get
            {
                return _entryError;
            }
            set
            {
                _entryError = value;
            }
        }
    }
}
