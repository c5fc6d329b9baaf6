/*
 * Thermocouple warning byte where 0x00 means OK and 0x01 to 0x03 are warnings.
 */
namespace LannoTia.Stations.Domain.Thermocouple
{
    public enum TC_Warning : byte
    {
        OK = 0x00,
        TC_LIMIT_REACHED ,
        TC_OUT_OF_RANGE,
        TC_OUT_OF_PLACE
    };
}
