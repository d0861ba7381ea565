using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Defines the <see cref="CPLLCSDKDeviceFirePlace"/>: a relay adapter (on / off) with the flame and fan its model has.
    /// </summary>
    public class CPLLCSDKDeviceFirePlace : CPLLCSDKDeviceRelay
    {
        #region Variables

        /// <summary>
        /// Defines the fireplace.
        /// </summary>
        private readonly SOLNOTECFirePlaceDevice fire;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CPLLCSDKDeviceFirePlace"/> class.
        /// </summary>
        /// <param name="owner"> The owner. </param>
        /// <param name="device"> The device. </param>
        public CPLLCSDKDeviceFirePlace( ICPLLCOwner owner, SOLNOTECFirePlaceDevice device ) : base( owner, device )
        {
            fire = device;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Flame level, fan on / off and fan speed, as the model has them.
        /// </summary>
        protected override void establishValues()
        {
            addValue( fire.hasSetFlame, "Flame",    () => ( long ) fire.flame.value,    getLong, v => { fire.flame.value = v;    fire.setFlame( v );    } );
            addValue( fire.hasFan,      "FanOn",    () => fire.fanIsOn,                 getBool, v => { fire.fanIsOn = v;        if ( v ) fire.setFanOn(); else fire.setFanOff(); } );
            addValue( fire.hasSetFan,   "FanSpeed", () => ( long ) fire.fanSpeed.value, getLong, v => { fire.fanSpeed.value = v; fire.setFanSpeed( v ); } );
        }

        #endregion
    }
}
