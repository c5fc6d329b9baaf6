namespace LannoTia.Stations.Domain.Ports
{
    /// <summary>
    /// Hot air tool status, one bit each as the station sends it in continuous mode.
    /// </summary>
    public enum ToolStatus_HA : byte
    {
        NONE = 0,
        HEATER = 1 << 0,
        HEATER_REQUESTED = 1 << 1,
        COOLING = 1 << 2,
        SUCTION = 1 << 3,
        SUCTION_REQUESTED = 1 << 4,
        PEDAL_CONNECTED = 1 << 5,
        PEDAL_PRESSED = 1 << 6,
        STAND = 1 << 7
    }
}
