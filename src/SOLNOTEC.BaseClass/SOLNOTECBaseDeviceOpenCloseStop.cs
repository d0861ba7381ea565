/*
 * Holds the state of a device that moves between open and closed, with flags for which extra
 * controls it has and two transition values. All members are plain stored values except isMoving,
 * which is worked out from state on each read. Nothing here changes state by itself, so whatever
 * drives the device must set it.
 */
namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECBaseDeviceOpenCloseStop : SOLNOTECBaseDevice
    {
        SOLNOTECMoveState _state;
        bool _hasStop = false;
        bool _hasEntry = false;
        bool _hasTransition = true;
        /// <summary>
        /// The open and close transition values both start at 5000 and can be set separately; no
        /// code here reads them.
        /// </summary>
        long _transitionOpen = 5000;
        long _transitionClose = 5000;

        public SOLNOTECBaseDeviceOpenCloseStop()
        {
        }

        public SOLNOTECMoveState state
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        public bool hasStop
        {
            get
            {
                return _hasStop;
            }
            set
            {
                _hasStop = value;
            }
        }

        public bool hasEntry
        {
            get
            {
                return _hasEntry;
            }
            set
            {
                _hasEntry = value;
            }
        }

        public bool hasTransition
        {
            get
            {
                return _hasTransition;
            }
            set
            {
                _hasTransition = value;
            }
        }

        public long transitionOpen
        {
            get
            {
                return _transitionOpen;
            }
            set
            {
                _transitionOpen = value;
            }
        }

        public long transitionClose
        {
            get
            {
                return _transitionClose;
            }
            set
            {
                _transitionClose = value;
            }
        }

        public bool isMoving
        {
            get
            {
                // Only opening and closing count as moving, so any other state reads false,
                // including the enum's default value held before state is first set.
                return state == SOLNOTECMoveState.opening || state == SOLNOTECMoveState.closing;
            }
        }
    }
}
