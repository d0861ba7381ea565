/*
 * Enumerations for device states: cover movement, light color mode, power transitions, shower
 * readiness and snow-melt activity.
 */
namespace SOLNOTEC.BaseClass
{
    public enum SOLNOTECMoveState
    {
        /// <summary>
        /// Zero is the default, so an uninitialized move, shower or snow-melt state reads as
        /// unknown, and a power state reads as off.
        /// </summary>
        unknown,
        closed,
        opening,
        opened,
        closing,
        stopped
    }

    public enum SOLNOTECLightMode
    {
        hsv,
        cct
    }

    public enum SOLNOTECPowerState
    {
        off,
        poweringOn,
        on,
        poweringOff
    }

    public enum SOLNOTECShowerMode
    {
        unknown,
        off,
        adjusting,
        almostReady,
        ready,
        paused
    }

    public enum SOLNOTECSnowMeltMode
    {
        unknown,
        off,
        idle,
        melting
    }
}
