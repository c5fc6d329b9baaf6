/*
 * Zone selector byte: ZONE_A is 0, ZONE_B is 1, BOTH is 2.
 */
namespace LannoTia.Stations.Domain.Ports
{
    public enum Zone_PH : byte
    {
        ZONE_A,
        ZONE_B,
        BOTH
    };
}
