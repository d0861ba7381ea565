using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Defines the <see cref="CPLLCSDKDeviceFan"/>: a relay adapter (on / off) with the fan values its model has.
    /// </summary>
    public class CPLLCSDKDeviceFan : CPLLCSDKDeviceRelay
    {
        #region Variables

        /// <summary>
        /// Defines the fan.
        /// </summary>
        private readonly SOLNOTECFanDevice fan;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CPLLCSDKDeviceFan"/> class.
        /// </summary>
        /// <param name="owner"> The owner. </param>
        /// <param name="device"> The device. </param>
        public CPLLCSDKDeviceFan( ICPLLCOwner owner, SOLNOTECFanDevice device ) : base( owner, device )
        {
            fan = device;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Speed, direction, breeze, breeze speed, oscillation, sleep timer and preset, as the model has them.
        /// </summary>
        protected override void establishValues()
        {
            addValue( fan.hasSetSpeed,       "Speed",       () => ( long ) fan.speed.value,       getLong,   v => { fan.speed.value = v;       fan.setFanSpeed( v );       } );
            addValue( fan.hasDirection,      "Reverse",     () => fan.isReverse,                  getBool,   v => { fan.isReverse = v;         fan.setFanDirection( v );   } );
            addValue( fan.hasBreeze,         "Breeze",      () => fan.breeze,                     getBool,   v => { fan.breeze = v;            fan.setFanBreeze( v );      } );
            addValue( fan.hasBreezeSpeed,    "BreezeSpeed", () => ( long ) fan.breezeSpeed.value, getLong,   v => { fan.breezeSpeed.value = v; fan.setFanBreezeSpeed( v ); } );
            addValue( fan.hasOscillate,      "Oscillate",   () => fan.oscillate,                  getBool,   v => { fan.oscillate = v;         fan.setFanOscillate( v );   } );
            addValue( fan.hasSleepTimer,     "SleepTimer",  () => fan.sleepTimer,                 getLong,   v => { fan.sleepTimer = v;        fan.setFanSleepTimer( v );  } );
            addValue( fan.hasPresets,        "Preset",      () => fan.preset,                     getString, v => { fan.preset = v;            fan.setFanPreset( v );      } );
        }

        #endregion
    }
}
