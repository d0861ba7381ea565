/*
 * Adds fan controls on top of the relay-lights device. Each feature comes as a group: a has flag
 * for support, a stored value and a show flag. The has flags start false and the show flags start
 * true. The properties only store values, and the virtual set methods at the end are empty, so a
 * subclass carries out each command and updates the stored value if reads are to follow it.
 */
using System;
using System.Collections.Generic;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECFanDevice : SOLNOTECRelayLightsDevice
    {
        public SOLNOTECFanDevice()
        {
        }

        bool _hasSetSpeed = false;
        /// <summary>
        /// speed and breezeSpeed start as new default SOLNOTECRange instances, so their bounds come
        /// from that type's own defaults.
        /// </summary>
        SOLNOTECRange _speed = new SOLNOTECRange();
        bool _showSpeed = true;
        /// <summary>
        /// Several flags share one declaration here; isReverse is the stored direction, and
        /// setFanDirection takes the same reverse bool.
        /// </summary>
        bool _hasDirection = false, _isReverse = false, _showDirection = true;
        bool _hasBreeze = false, _breeze = false, _showBreeze = true;
        bool _hasBreezeSpeed = false;
        SOLNOTECRange _breezeSpeed = new SOLNOTECRange();
        bool _showBreezeSpeed = true;
        bool _hasOscillate = false, _oscillate = false, _showOscillate = true;
        bool _hasSleepTimer = false;
        /// <summary>
        /// sleepTimer starts at 0 as a long; setFanSleepTimer also takes a long, and no range is
        /// checked here.
        /// </summary>
        long _sleepTimer = 0;
        bool _showSleepTimer = true;
        bool _hasPresets = false;
        /// <summary>
        /// presets starts as an empty list and preset as an empty string; nothing checks that
        /// preset names an entry in the list.
        /// </summary>
        List<string> _presets = new List<string>();
        string _preset = String.Empty;
        bool _showPresets = true;

        public bool hasSetSpeed { get { return _hasSetSpeed; } set { _hasSetSpeed = value; } }
        public SOLNOTECRange speed { get { return _speed; } set { _speed = value; } }
        public bool showSpeed { get { return _showSpeed; } set { _showSpeed = value; } }

        public bool hasDirection { get { return _hasDirection; } set { _hasDirection = value; } }
        public bool isReverse { get { return _isReverse; } set { _isReverse = value; } }
        public bool showDirection { get { return _showDirection; } set { _showDirection = value; } }

        public bool hasBreeze { get { return _hasBreeze; } set { _hasBreeze = value; } }
        public bool breeze { get { return _breeze; } set { _breeze = value; } }
        public bool showBreeze { get { return _showBreeze; } set { _showBreeze = value; } }

        public bool hasBreezeSpeed { get { return _hasBreezeSpeed; } set { _hasBreezeSpeed = value; } }
        public SOLNOTECRange breezeSpeed { get { return _breezeSpeed; } set { _breezeSpeed = value; } }
        public bool showBreezeSpeed { get { return _showBreezeSpeed; } set { _showBreezeSpeed = value; } }

        public bool hasOscillate { get { return _hasOscillate; } set { _hasOscillate = value; } }
        public bool oscillate { get { return _oscillate; } set { _oscillate = value; } }
        public bool showOscillate { get { return _showOscillate; } set { _showOscillate = value; } }

        public bool hasSleepTimer { get { return _hasSleepTimer; } set { _hasSleepTimer = value; } }
        public long sleepTimer { get { return _sleepTimer; } set { _sleepTimer = value; } }
        public bool showSleepTimer { get { return _showSleepTimer; } set { _showSleepTimer = value; } }

        public bool hasPresets { get { return _hasPresets; } set { _hasPresets = value; } }
        public List<string> presets { get { return _presets; } set { _presets = value; } }
        public string preset { get { return _preset; } set { _preset = value; } }
        public bool showPresets { get { return _showPresets; } set { _showPresets = value; } }

        /// <summary>
        /// Speed values arrive as long even though speed is stored as a SOLNOTECRange, so an
        /// override decides how to fit the value into that range.
        /// </summary>
        public virtual void setFanSpeed(long value) { }
        public virtual void setFanDirection(bool reverse) { }
        public virtual void setFanBreeze(bool on) { }
        public virtual void setFanBreezeSpeed(long value) { }
        public virtual void setFanOscillate(bool on) { }
        public virtual void setFanSleepTimer(long seconds) { }
        public virtual void setFanPreset(string name) { }
    }
}
