/*
 * Byte command codes. M_ACK, M_NACK and M_SYN equal the ASCII ACK, NAK and SYN codes.
 */
namespace LannoTia.Stations.Application.Frames.Commands
{
    public enum EnumCommandFrame : byte
    {
        M_HS = 0,
        M_ACK = 0x06,
        M_NACK = 0x15,
        M_SYN = 0x16,
        M_RESET = 32,
        M_FIRMWARE = 33
    }
}
