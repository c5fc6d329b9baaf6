/*
 * Station type codes 0x01 to 0x06, with 0 for unknown and -1 for boot.
 */
namespace LannoTia.Stations.Domain.Station
{
    public enum eStationType
    {
        UNKNOWN = 0,
        BOOT = -1,
        SOLD = 0x01,
        HA = 0x02,
        SF = 0x03,
        FE = 0x04,
        PH = 0x05,
        CL = 0x06
    }
}
