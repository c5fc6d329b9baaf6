namespace LannoTia.Stations.Domain.Ports
{
    /// <summary>
    /// Suction level byte, from HIGH at 0 down to CUSTOM at 3.
    /// </summary>
    public enum SuctionLevel : byte
    {
        HIGH = 0,
        MEDIUM,
        LOW,
        CUSTOM
    }
}
