/*
 * Connection control modes numbered 0 to 3, from MONITOR to ROBOT.
 */
namespace LannoTia.Stations.Domain.Station
{
    public enum ControlModeConnection
    {
        MONITOR = 0,
        CONTROL,
        BLOCK_CONTROL,
        ROBOT
    }
}
