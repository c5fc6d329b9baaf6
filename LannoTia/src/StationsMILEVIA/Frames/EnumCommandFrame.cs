/*
 * Byte protocol command codes; each of its six values equals the same-named member of
 * EnumCommandFrame_02_CL.
 */
namespace StationsMILEVIA.Frames
{
    public enum EnumCommandFrame : byte
    {
        // Communications protocol commands

        M_HS = 0b0000000, 
        M_ACK = 0b0000110, 
        M_NACK = 0b0010101, 
        M_SYN = 0b0010110, 
        M_RESET = 0b0100000,
        M_FIRMWARE = 0b0100001,

    }
}
