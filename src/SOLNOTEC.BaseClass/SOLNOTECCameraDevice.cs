/*
 * Describes a camera as a set of capability flags, each paired with a stored current value, plus a
 * list of video streams. The properties only store and return values; none of them talks to the
 * hardware or checks the has flags. Commands go through the virtual set methods at the end of the
 * class, which are empty here. A subclass must override them and must also update the matching
 * stored value if reads are to reflect the change. SOLNOTECCameraStream, in the same file, is the
 * plain record held in each streams entry.
 */
using System;
using System.Collections.Generic;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// Every capability flag starts false, so a new instance claims no features until a subclass or
    /// caller turns them on.
    /// </summary>
    public class SOLNOTECCameraDevice : SOLNOTECBaseDevice
    {
        /// <summary>
        /// Starts as an empty list rather than null; the streams getter hands out this same list,
        /// so adding to what it returns changes the device's streams directly.
        /// </summary>
        List<SOLNOTECCameraStream> _streams = new List<SOLNOTECCameraStream>();

        // Features (what the camera supports)
        bool _hasPanTilt = false;
        /// <summary>
        /// Pan and tilt share the single hasPanTilt flag, while diagonal and orientation support
        /// are flagged separately.
        /// </summary>
        bool _hasDiagonal = false;
        bool _hasOrientation = false;

        // Actual Values of the features of the camera
        SOLNOTECRange _pan = new SOLNOTECRange()
        {
            min = -180,
            max = 180,
            step = 1,
            value = 0
        };
        /// <summary>
        /// Tilt spans -90 to 90 in steps of 1, against pan's -180 to 180, and both start at 0;
        /// these bounds are only defaults, since the pan and tilt setters accept any range.
        /// </summary>
        SOLNOTECRange _tilt = new SOLNOTECRange()
        {
            min = -90,
            max = 90,
            step = 1,
            value = 0
        };


        // Features (what the camera supports)
        bool _hasZoom = false;
        /// <summary>
        /// Zoom starts at 1 within 1 to 10 in steps of 0.1, so the full span covers (10 - 1) / 0.1
        /// + 1 = 91 levels.
        /// </summary>
        bool _hasZoomLevel = false;

        // Actual Values of the features of the camera
        SOLNOTECRange _zoom = new SOLNOTECRange()
        {
            min = 1,
            max = 10,
            step = .1,
            value = 1
        };

        // Features (what the camera supports)
        bool _hasFocus = false;
        bool _hasFocusLevel = false;
        /// <summary>
        /// hasAutoFocus says whether auto focus exists, while autoFocus holds whether it is on;
        /// they are independent fields, so nothing stops autoFocus being true while hasAutoFocus is
        /// false.
        /// </summary>
        bool _hasAutoFocus = false;
        bool _autoFocus = false;

        // Actual Values of the features of the camera
        SOLNOTECRange _focus = new SOLNOTECRange()
        {
            min = 0,
            max = 100,
            step = 1,
            value = 0
        };

        // Features (what the camera supports)
        bool _hasBrightness = false;
        bool _hasAutoBrightness = false;
        /// <summary>
        /// As with focus, the support flag and the on flag are kept apart; brightness itself starts
        /// at 50 within 0 to 100.
        /// </summary>
        bool _autoBrightness = false;

        // Actual Values of the features of the camera
        SOLNOTECRange _brightness = new SOLNOTECRange()
        {
            min = 0,
            max = 100,
            step = 1,
            value = 50
        };
        /// <summary>
        /// hasStep has no stored value of its own and pairs with the setStep method.
        /// </summary>
        bool _hasStep = false;
        bool _hasPrivacy = false;
        /// <summary>
        /// hasPrivacy marks support and isPrivacy holds the current setting; setPrivacy is the
        /// command that goes with them.
        /// </summary>
        bool _isPrivacy = false;

        // Features (what the camera supports)
        bool _hasPower = false;

        // Actual Values of the features of the camera
        SOLNOTECPowerState _power = SOLNOTECPowerState.on;
        /// <summary>
        /// A plain count of presets starting at 0, with no upper bound checked here; hasPresetSave
        /// starts false because a bool field is false until it is set.
        /// </summary>
        int _presets = 0;
        bool _hasPresetSave;

        public SOLNOTECCameraDevice()
        {
        }

        public List<SOLNOTECCameraStream> streams
        {
            get
            {
                return _streams;
            }
            set
            {
                _streams = value;
            }
        }

        public bool hasPanTilt
        {
            get
            {
                return _hasPanTilt;
            }
            set
            {
                _hasPanTilt = value;
            }
        }

        public bool hasDiagonal
        {
            get
            {
                return _hasDiagonal;
            }
            set
            {
                _hasDiagonal = value;
            }
        }

        public bool hasOrientation
        {
            get
            {
                return _hasOrientation;
            }
            set
            {
                _hasOrientation = value;
            }
        }

        public SOLNOTECRange pan
        {
            get
            {
                return _pan;
            }
            set
            {
                _pan = value;
            }
        }

        public SOLNOTECRange tilt
        {
            get
            {
                return _tilt;
            }
            set
            {
                _tilt = value;
            }
        }

        public bool hasZoom
        {
            get
            {
                return _hasZoom;
            }
            set
            {
                _hasZoom = value;
            }
        }

        public bool hasZoomLevel
        {
            get
            {
                return _hasZoomLevel;
            }
            set
            {
                _hasZoomLevel = value;
            }
        }

        public SOLNOTECRange zoom
        {
            get
            {
                return _zoom;
            }
            set
            {
                _zoom = value;
            }
        }

        public bool hasFocus
        {
            get
            {
                return _hasFocus;
            }
            set
            {
                _hasFocus = value;
            }
        }

        public bool hasFocusLevel
        {
            get
            {
                return _hasFocusLevel;
            }
            set
            {
                _hasFocusLevel = value;
            }
        }

        public SOLNOTECRange focus
        {
            get
            {
                return _focus;
            }
            set
            {
                _focus = value;
            }
        }

        public bool hasAutoFocus
        {
            get
            {
                return _hasAutoFocus;
            }
            set
            {
                _hasAutoFocus = value;
            }
        }

        public bool autoFocus
        {
            get
            {
                return _autoFocus;
            }
            set
            {
                _autoFocus = value;
            }
        }

        public bool hasBrightness
        {
            get
            {
                return _hasBrightness;
            }
            set
            {
                _hasBrightness = value;
            }
        }

        public SOLNOTECRange brightness
        {
            get
            {
                return _brightness;
            }
            set
            {
                _brightness = value;
            }
        }

        public bool hasAutoBrightness
        {
            get
            {
                return _hasAutoBrightness;
            }
            set
            {
                _hasAutoBrightness = value;
            }
        }

        public bool autoBrightness
        {
            get
            {
                return _autoBrightness;
            }
            set
            {
                _autoBrightness = value;
            }
        }

        public bool hasStep
        {
            get
            {
                return _hasStep;
            }
            set
            {
                _hasStep = value;
            }
        }

        public bool hasPrivacy
        {
            get
            {
                return _hasPrivacy;
            }
            set
            {
                _hasPrivacy = value;
            }
        }

        public bool isPrivacy
        {
            get
            {
                return _isPrivacy;
            }
            set
            {
                _isPrivacy = value;
            }
        }

        public bool hasPower
        {
            get
            {
                return _hasPower;
            }
            set
            {
                _hasPower = value;
            }
        }

        public SOLNOTECPowerState power
        {
            get
            {
                return _power;
            }
            set
            {
                _power = value;
            }
        }

        public int presets
        {
            get
            {
                return _presets;
            }
            set
            {
                _presets = value;
            }
        }

        public bool hasPresetSave
        {
            get
            {
                return _hasPresetSave;
            }
            set
            {
                _hasPresetSave = value;
            }
        }

        /// <summary>
        /// Empty here, like every command below; an override receives a move value with separate
        /// speed and tiltSpeed, while setMoveStop takes only the move value and no speeds.
        /// </summary>
        public virtual void setMove(SOLNOTECCameraMove move, double speed, double tiltSpeed)
        {
        }

        public virtual void setMoveStop(SOLNOTECCameraMove move)
        {
        }

        /// <summary>
        /// setStep has the same parameters as setMove; hasStep is the flag that goes with it.
        /// </summary>
        public virtual void setStep(SOLNOTECCameraMove move, double speed, double tiltSpeed)
        {
        }

        /// <summary>
        /// Both angles are nullable, so either axis can be passed as null, while the two speeds are
        /// always required; what null means is left to the override.
        /// </summary>
        public virtual void setOrientation(double? panAngle, double? tiltAngle, double panSpeed, double tiltSpeed)
        {
        }

        /// <summary>
        /// Set the zoom level on the device, it may also support a speed.
        /// </summary>
        public virtual void setZoom(double level, double? speed)
        {
        }

        /// <summary>
        /// Set the focus level on the device.
        /// </summary>
        public virtual void setFocus(double level)
        {
        }

        /// <summary>
        /// Set the focus trigger on the device.
        /// </summary>
        public virtual void setFocusTrigger()
        {
        }

        /// <summary>
        /// Set the autofocus on the device.
        /// </summary>
        public virtual void setAutoFocus(bool enable)
        {
        }

        /// <summary>
        /// Set the brightness level on the device.
        /// </summary>
        public virtual void setBrightness(double level)
        {
        }

        /// <summary>
        /// Set the auto brightness on the device.
        /// </summary>
        public virtual void setAutoBrightness(bool enable)
        {
        }

        /// <summary>
        /// setPrivacy and setPower take a bool, but power is stored as SOLNOTECPowerState, so an
        /// override that wants reads to match must map the bool onto that enum.
        /// </summary>
        public virtual void setPrivacy(bool enable)
        {
        }
        public virtual void setPower(bool on)
        {
        }

        /// <summary>
        /// Recall and save both take a preset number; nothing here checks it against presets or
        /// hasPresetSave.
        /// </summary>
        public virtual void setPresetRecall(int preset)
        {
        }

        public virtual void setPresetSave(int preset)
        {
        }
    }

    /// <summary>
    /// Plain record for one camera stream; every field has a default, so a new stream already reads
    /// as active, with id and name AUTO, protocol SDP and video encoding H265.
    /// </summary>
    public class SOLNOTECCameraStream
    {
        public SOLNOTECCameraStream()
        {
        }

        string _id = "AUTO";
        string _name = "AUTO";
        string _url = String.Empty;
        string _protocol = "SDP";
        string _videoEncoding = "H265";
        string _audioEncoding = String.Empty;
        /// <summary>
        /// Width, height, frame rate and bitrate start at 0, and nothing here checks them or works
        /// anything out from them.
        /// </summary>
        double _width = 0;
        double _height = 0;
        double _frameRate = 0;
        double _bitrate = 0;
        /// <summary>
        /// Streams start active; the flag is only stored, and nothing in this class filters on it.
        /// </summary>
        bool _isActive = true;

        // MARK: Public

        public string id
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

        public string name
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

        public string url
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

        public string protocol
        {
            get
            {
                return _protocol;
            }
            set
            {
                _protocol = value;
            }
        }

        public string videoEncoding
        {
            get
            {
                return _videoEncoding;
            }
            set
            {
                _videoEncoding = value;
            }
        }

        public string audioEncoding
        {
            get
            {
                return _audioEncoding;
            }
            set
            {
                _audioEncoding = value;
            }
        }

        public double width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        public double height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        public double frameRate
        {
            get
            {
                return _frameRate;
            }
            set
            {
                _frameRate = value;
            }
        }

        public double bitrate
        {
            get
            {
                return _bitrate;
            }
            set
            {
                _bitrate = value;
            }
        }

        public bool isActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
            }
        }

        public bool hasAudio
        {
            get
            {
                // Worked out from audioEncoding on each read: the default empty string gives
                // false, null also gives false, and a value such as AAC gives true.
                return !string.IsNullOrEmpty(audioEncoding);
            }
        }

        // MARK: Overrides 

        public override string ToString()
        {
            // Lists nine fields in order; bitrate, isActive and hasAudio are left out of the text.
            return string.Format("SOLNOTECCameraStream: id:{0}, name:{1}, url:{2}, protocol:{3}, videoEncoding:{4}, audioEncoding:{5}, width:{6}, height:{7}, frameRate:{8}", id, name, url, protocol, videoEncoding, audioEncoding, width, height, frameRate);
        }
    }
}
