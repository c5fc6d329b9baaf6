/*
 * Suction state byte, where 0x00 is off and 0x01 is on.
 */
namespace LannoTia.Stations.Domain.Ports
{
    public enum PortSuctionStatus_HA : byte
    {
        SUCTION_OFF = 0x00,
        SUCTION_ON = 0x01,
    }
}
