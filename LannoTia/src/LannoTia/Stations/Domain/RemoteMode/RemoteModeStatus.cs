/*
 * Status codes in two runs, 0x10–0x11 for profile state and 0x20–0x24 for update progress and
 * errors, with 0xFF meaning nothing.
 */
namespace LannoTia.Stations.Domain.RemoteMode
{
    public enum RemoteModeStatus : byte
    {
        OK_PROFILE = 0x10,
        WAITING_CONDITIONS,
        OK_UPDATING = 0x20,
        COMPACTING_UPDATE_FILE,
        INCORRECT_UPDATE_FILE,
        INCORRECT_CRC_UPDATE_FILE,
        INVALID_VERSION,
        NOTHING = 0xFF,
    };
}
