/*
 * Port work mode byte: 0x00 is manual, 0x01 is profile.
 */
namespace LannoTia.Stations.Domain.Ports
{
    public enum PortWorkMode : byte
    {
        MANUAL  = 0x00,
        PROFILE = 0x01,
    }
}
