/*
 * Heater state byte: 0x00 is off, 0x01 is on, 0x02 is cooling.
 */
namespace LannoTia.Stations.Domain.Ports
{
    public enum PortHeaterStatus_HA : byte
    {
        HEATER_OFF = 0x00,
        HEATER_ON = 0x01,
        COOLING = 0x02,
    }
}
