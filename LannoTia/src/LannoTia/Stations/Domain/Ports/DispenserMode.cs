/*
 * Dispenser mode byte codes, numbered in sequence from 0x01 to 0x04.
 */
namespace LannoTia.Stations.Domain.Ports
{
    public enum DispenserMode : byte
    {
        CONTINUOUS = 0x01,
        DISCONTINUOUS = 0x02,
        PROGRAM = 0x03,
        CONCATENATION = 0x04,
    }
}
