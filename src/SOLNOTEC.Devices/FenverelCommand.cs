/*
 * Byte-valued command codes; casting a member to byte yields its listed value.
 */
namespace SOLNOTEC.Devices
{
    public enum FenverelCommand : byte
    {
        Add = 0xAA,
        Delete = 0xAB,
        Save = 0xAC,
        Goto = 0xAD,
        TiltUp = 0xBA,
        TiltDown = 0xBB,
        Stop = 0xCC,
        Up = 0xDD,
        Down = 0xEE
    }
}
