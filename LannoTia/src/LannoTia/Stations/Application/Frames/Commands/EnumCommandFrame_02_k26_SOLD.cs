/*
 * Byte command codes for counters, with each read code even and its write code the next odd value.
 */
namespace LannoTia.Stations.Application.Frames.Commands
{
    public enum EnumCommandFrame_02_k26_SOLD : byte
    {
        M_R_COUNTERS = 0xC0,
        M_W_COUNTERS = 0xC1,
        M_R_COUNTERSP = 0xC2,
        M_W_COUNTERSP = 0xC3,
    };
}
