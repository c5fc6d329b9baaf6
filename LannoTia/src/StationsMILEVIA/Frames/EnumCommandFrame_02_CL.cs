/*
 * Byte command codes grouped into ranges, each starting at an explicit binary value, with the
 * unassigned members after it numbered one higher than the member before.
 */
namespace StationsMILEVIA.Frames
{
    public enum EnumCommandFrame_02_CL : byte
    {
        // Communications protocol commands

        M_HS = 0b0000000, M_EOT = 0b0000100, M_ACK = 0b0000110, M_NACK = 0b0010101, M_SYN = 0b0010110,
        /// <summary>
        /// Implicit values count upward from 28, so M_R_DISCOVER is 29 and M_W_DEVICEID is 31, just
        /// below M_RESET at 32.
        /// </summary>
        M_R_DEVICEIDORIGINAL = 0b0011100, M_R_DISCOVER, M_R_DEVICEID, M_W_DEVICEID,
        M_RESET = 0b0100000,
        M_FIRMWARE, M_CLEARMEMFLASH, M_SENDMEMADDRESS, M_SENDMEMDATA, M_ENDPROGR, M_ENDUPD, M_CONTINUEUPD, M_CLEARING, M_FORCEUPDATE,
        M_R_CLEANERMODE = 0b0110000, M_W_CLEANERMODE, M_R_MOTORSSTATE, M_W_MOTORSSTATE, M_R_LEDSSTATE, M_W_LEDSSTATE, M_R_SENSORSSTATE, M_R_KEYSSTATE, M_R_DOORSTATE,
        M_RESETSTATION = 0b1010000, M_W_CALIBRATIONMODE, M_R_CALIBRATIONVALUES, M_W_CALIBRATIONVALUES, M_R_DEVICENAME, M_W_DEVICENAME,
        /// <summary>
        /// This range starts at 192, so M_R_RESETCOUNTERSP is 195.
        /// </summary>
        M_R_COUNTERS = 0b11000000, M_R_RESETCOUNTERS, M_R_COUNTERSP, M_R_RESETCOUNTERSP,
        M_R_USB_CONNECTSTATUS = 0b11100000, M_W_USB_CONNECTSTATUS
    }
}
