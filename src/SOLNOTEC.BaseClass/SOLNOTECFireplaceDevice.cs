/*
 * Adds flame and fan settings to the relay-lights device as stored flags and SOLNOTECRange values,
 * with empty virtual commands for a subclass to fill in.
 */
namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECFirePlaceDevice : SOLNOTECRelayLightsDevice
    {
        public SOLNOTECFirePlaceDevice()
        {
        }

        bool _hasSetFlame = false;
        SOLNOTECRange _flame = new SOLNOTECRange();

        bool _hasFan = false, _fanIsOn = false, _hasSetFan = false;
        SOLNOTECRange _fanSpeed = new SOLNOTECRange();

        public bool hasSetFlame { get { return _hasSetFlame; } set { _hasSetFlame = value; } }
        public SOLNOTECRange flame { get { return _flame; } set { _flame = value; } }

        public bool hasFan { get { return _hasFan; } set { _hasFan = value; } }
        public bool fanIsOn { get { return _fanIsOn; } set { _fanIsOn = value; } }
        public bool hasSetFan { get { return _hasSetFan; } set { _hasSetFan = value; } }
        public SOLNOTECRange fanSpeed { get { return _fanSpeed; } set { _fanSpeed = value; } }

        /// <summary>
        /// Flame and fan speed arrive as long but are stored as ranges, and the fan is switched
        /// with separate on and off calls rather than one bool.
        /// </summary>
        public virtual void setFlame(long value) { }
        public virtual void setFanOn() { }
        public virtual void setFanOff() { }
        public virtual void setFanSpeed(long value) { }
    }
}
