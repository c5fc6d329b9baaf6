/*
 * Cleaner mode byte codes, each a distinct single bit: 0x01, 0x02, 0x04.
 */
namespace LannoTia.Stations.Domain.Ports
{
    public enum CleanerMode : byte
    {
        DETECTION = 0x01,
        CONTINUOUS = 0x02,
        CALIBRATING = 0x04,
    };
}
