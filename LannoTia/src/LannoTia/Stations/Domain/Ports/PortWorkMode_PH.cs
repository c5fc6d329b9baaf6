/*
 * Work mode byte that splits manual control into power or temperature, with codes 0x00 to 0x03.
 */
namespace LannoTia.Stations.Domain.Ports
{
    public enum PortWorkMode_PH : byte
    {
        MANUAL_POWER = 0x00,
        MANUAL_TEMPERATURE = 0x01,
        PROFILE = 0x02,
        PROFILE_TEACH = 0x03,
    }
}
