/*
 * ToolStatus_FE uses 0x01 for stand and 0x00 for work; ToolStatus_SOLD gives each state its own
 * bit from 0x01 to 0x10, so values can be OR-ed, with NONE as zero.
 */
namespace LannoTia.Stations.Domain.Ports
{
    public enum ToolStatus_FE
    {
        STAND = 0x01,
        WORK = 0x00
    };

    public enum ToolStatus_SOLD
    {
        DESOLDER = 1 << 4,
        EXTRACTOR = 1 << 3,
        HIBERNATION = 1 << 2,
        SLEEP = 1 << 1,
        STAND = 1 << 0,
        NONE = 0
    };
}
