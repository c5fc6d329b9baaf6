namespace LannoTia.Stations.Domain.Ports
{
    /// <summary>
    /// Hibernation delay as the station sends it: the byte is the delay in minutes, and 0xFF means
    /// the delay is off.
    /// </summary>
    public enum ToolTimeHibernation : byte
    {
        MINUTE_30 = 30,
        NO_HIBERNATION = 0xFF
    }
}
