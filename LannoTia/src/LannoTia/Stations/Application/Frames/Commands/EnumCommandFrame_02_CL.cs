/*
 * Byte command codes for this frame set. M_HS, M_ACK, M_NACK, M_SYN, M_RESET and M_FIRMWARE have
 * the same values as in EnumCommandFrame. Values sit in ranges 0–0x16, 28–41, 48–56, 80–85,
 * 192–195 and 224–225.
 */
namespace LannoTia.Stations.Application.Frames.Commands
{
    public enum EnumCommandFrame_02_CL : byte
    {
        M_HS = 0,
        /// <summary>
        /// 0x04 equals the ASCII EOT control code.
        /// </summary>
        M_EOT = 0x04,
        M_ACK = 0x06,
        M_NACK = 0x15,
        M_SYN = 0x16,
        /// <summary>
        /// M_R_ and M_W_ names mostly come in adjacent pairs, e.g. M_R_DEVICEID 30 and M_W_DEVICEID
        /// 31.
        /// </summary>
        M_R_DEVICEIDORIGINAL = 28,
        M_R_DISCOVER = 29,
        M_R_DEVICEID = 30,
        M_W_DEVICEID = 31,
        M_RESET = 32,
        M_FIRMWARE = 33,
        M_CLEARMEMFLASH = 34,
        M_SENDMEMADDRESS = 35,
        M_SENDMEMDATA = 36,
        M_ENDPROGR = 37,
        M_ENDUPD = 38,
        M_CONTINUEUPD = 39,
        M_CLEARING = 40,
        M_FORCEUPDATE = 41,
        M_R_CLEANERMODE = 48,
        M_W_CLEANERMODE = 49,
        M_R_MOTORSSTATE = 50,
        M_W_MOTORSSTATE = 51,
        M_R_LEDSSTATE = 52,
        M_W_LEDSSTATE = 53,
        M_R_SENSORSSTATE = 54,
        M_R_KEYSSTATE = 55,
        M_R_DOORSTATE = 56,
        M_RESETSTATION = 80,
        M_W_CALIBRATIONMODE = 81,
        M_R_CALIBRATIONVALUES = 82,
        M_W_CALIBRATIONVALUES = 83,
        M_R_DEVICENAME = 84,
        M_W_DEVICENAME = 85,
        M_R_COUNTERS = 192,
        M_R_RESETCOUNTERS = 193,
        M_R_COUNTERSP = 194,
        M_R_RESETCOUNTERSP = 195,
        M_R_USB_CONNECTSTATUS = 224,
        M_W_USB_CONNECTSTATUS = 225
    }
}
