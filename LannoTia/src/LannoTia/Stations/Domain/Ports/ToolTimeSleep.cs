namespace LannoTia.Stations.Domain.Ports
{
    /// <summary>
    /// Sleep delay as the station sends it: the byte is the delay in minutes, and 0xFF means the
    /// delay is off.
    /// </summary>
    public enum ToolTimeSleep : byte
    {
        MINUTE_0 = 0,
        NO_SLEEP = 0xFF
    }
}
