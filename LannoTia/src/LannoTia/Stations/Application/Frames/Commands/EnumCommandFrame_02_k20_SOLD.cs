/*
 * Byte command codes for one frame family, paired so that each read code is even and its write
 * code is the next odd value.
 */
namespace LannoTia.Stations.Application.Frames.Commands
{
    public enum EnumCommandFrame_02_k20_SOLD : byte
    {
        M_R_PLUGTIME = 0xC0,
        M_W_PLUGTIME = 0xC1,
        M_R_WORKTIME = 0xC2,
        M_W_WORKTIME = 0xC3,
        M_R_SLEEPTIME = 0xC4,
        M_W_SLEEPTIME = 0xC5,
        M_R_HIBERTIME = 0xC6,
        M_W_HIBERTIME = 0xC7,
        /// <summary>
        /// NOTOOLTIME has only a read code, so 0xC9 is unassigned.
        /// </summary>
        M_R_NOTOOLTIME = 0xC8,
        M_R_SLEEPCYCLES = 0xCA,
        M_W_SLEEPCYCLES = 0xCB,
        M_R_DESOLCYCLES = 0xCC,
        M_W_DESOLCYCLES = 0xCD,

        /// <summary>
        /// This block repeats the first at an offset of 0x10 with a P suffix; for example,
        /// M_R_PLUGTIME 0xC0 becomes M_R_PLUGTIMEP 0xD0.
        /// </summary>
        M_R_PLUGTIMEP = 0xD0,
        M_W_PLUGTIMEP = 0xD1,
        M_R_WORKTIMEP = 0xD2,
        M_W_WORKTIMEP = 0xD3,
        M_R_SLEEPTIMEP = 0xD4,
        M_W_SLEEPTIMEP = 0xD5,
        M_R_HIBERTIMEP = 0xD6,
        M_W_HIBERTIMEP = 0xD7,
        M_R_NOTOOLTIMEP = 0xD8,
        M_R_SLEEPCYCLESP = 0xDA,
        M_W_SLEEPCYCLESP = 0xDB,
        M_R_DESOLCYCLESP = 0xDC,
        M_W_DESOLCYCLESP = 0xDD,
    };
}
