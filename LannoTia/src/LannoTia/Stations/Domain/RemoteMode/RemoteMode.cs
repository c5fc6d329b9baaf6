/*
 * Remote mode byte: 0x00 off, 0x01 on, 0x20 and 0x21 for manual or automatic update.
 */
namespace LannoTia.Stations.Domain.RemoteMode
{
    public enum RemoteMode : byte
    {
        OFF = 0x00,
        ON = 0x01,
        UPDATE_MANUAL = 0x20,
        UPDATE_AUTOMATIC = 0x21
    };
}
