namespace LannoTia.Stations.Domain.ContinuousMode
{
    /// <summary>
    /// One port's sample in continuous mode; each station type has its own fields.
    /// </summary>
    public interface IContinuousModePortData
    {
    }
}
