using System;
using System.Linq;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECBaseDevice
    {
        string _id = String.Empty;
        string _name = String.Empty;
        string _address = String.Empty;
        string _url = String.Empty;
        string _manufacturer = String.Empty;
        string _model = String.Empty;
        string _serialNumber = String.Empty;

        bool _isOn = false;
        bool _isAvailable = true;
        bool _isInitialized = false;
        bool _hasPolling = false;
        int _pollingSeconds = 0;
        int _pollingMin = 30;
        int _pollingMax = 300;

        // Callbacks
        #region Callbacks

        /// <summary>
        /// Notify when console events.
        /// </summary>
        public Action<string> onConsole;

        /// <summary>
        /// Notify when a exception occurs, sends back the exception.
        /// </summary>
        public Action<string, Exception> onException;
        #endregion


        public SOLNOTECBaseDevice()
        {
        }
        #region default

        /// <summary>
        /// ID of the device
        /// </summary>
        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Name of the device
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Address of the device
        /// </summary>
        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
            }
        }

        /// <summary>
        /// URL of the device
        /// </summary>
        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        /// <summary>
        /// Manufacturer of the device
        /// </summary>
        public string Manufacturer
        {
            get
            {
                return _manufacturer;
            }
            set
            {
                _manufacturer = value;
            }
        }

        /// <summary>
        /// Model of the device
        /// </summary>
        public string Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
            }
        }

        /// <summary>
        /// Serial Number of the device
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                _serialNumber = value;
            }
        }

        /// <summary>
        /// State of the device
        /// </summary>
        public bool isOn
        {
            get
            {
                return _isOn;
            }
            set
            {
                _isOn = value;
            }
        }

        /// <summary>
        /// Availability of the device
        /// </summary>
        public bool isAvailable
        {
            get
            {
                return _isAvailable;
            }
            set
            {
                _isAvailable = value;
            }
        }

        /// <summary> 
        /// Initialization of the device
        /// </summary>
        public bool isInitialized
        {
            get
            {
                return _isInitialized;
            }
            set
            {
                _isInitialized = value;
            }
        }

        /// <summary>
        /// Device if the device can receive polling updates
        /// </summary>
        public bool hasPolling
        {
            get
            {
                return _hasPolling;
            }
            set
            {
                _hasPolling = value;
            }
        }

        /// <summary>
        /// Seconds between polling for updates
        /// </summary>
        public int pollingSeconds
        {
            get
            {
                return _pollingSeconds;
            }
            set
            {
                _pollingSeconds = value;
            }
        }

        /// <summary>
        /// Minimum range seconds the polling should have
        /// </summary>
        public int pollingMin
        {
            get
            {
                return _pollingMin;
            }
            set
            {
                _pollingMin = value;
            }
        }

        /// <summary>
        /// Maximum range seconds the polling should have
        /// </summary>
        public int pollingMax
        {
            get
            {
                return _pollingMax;
            }
            set
            {
                _pollingMax = value;
            }
        }

        #endregion
        #region Overrides

        /// <summary>
        /// This method is called from repeating timer in the driver. Not all devices implement polling for updates.
        /// </summary>
        public virtual void pollingUpdate()
        {
        }

        #endregion
    }
}
