namespace LannoTia.Stations.Domain.Errors
{
    /// <summary>
    /// The station's error code as it sends it; 0 is no error.
    /// </summary>
    public enum StationError : byte
    {
        NO_ERROR = 0
    }
}
