/*
 * Setpoint kind byte: 0x00 targets temperature, 0x01 targets power.
 */
namespace LannoTia.Stations.Domain.Profiles
{
    public enum Consignment : byte
    {
        TEMPERATURE = 0x00,
        POWER = 0x01,
    };
}
