/*
 * Enumerations for camera movement commands, cover, light and switch categories, and the errors an
 * entry can report.
 */
namespace SOLNOTEC.BaseClass
{
    public enum SOLNOTECCameraMove 
    {
        left,
        right,
        up,
        down,
        upLeft,
        upRight,
        downLeft,
        downRight,
        zoomIn,
        zoomOut,
        focusCloser,
        focusFarther,
        brightnessUp,
        brightnessDown
    };

    public enum SOLNOTECCoverCat
    {
        /// <summary>
        /// As the zero member, unknown is what an unset category holds.
        /// </summary>
        unknown,
        shade,
        curtain,
        garagedoor,
        door,
        gate
    }

    public enum SOLNOTECLightCat
    {
        unknown,
        switched,
        dimmable,
        dimmableTunable,
        colorHSV,
        colorHSVTunable
    }

    public enum SOLNOTECSwitchCat
    {
        unknown,
        switched,
        outlet
    }

    public enum SOLNOTECEntryError
    {
        none,
        jammed,
        objectInPath,
        manuallyStopped,
        /// <summary>
        /// Unknown sits last here, so the default entry error is none rather than unknown.
        /// </summary>
        unknown
    }
}
