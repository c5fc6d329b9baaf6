/*
 * Temperature level index from 0 to 2, with 0xFF meaning no levels.
 */
namespace LannoTia.Stations.Domain.Ports
{
    public enum ToolTemperatureLevels : byte
    {
        NO_LEVELS = 0XFF,
        FIRST_LEVEL = 0,
        SECOND_LEVEL,
        THIRD_LEVEL,
    }
}
