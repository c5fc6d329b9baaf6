/*
 * Soldering states numbered 0 to 3, starting from Calibrating.
 */
namespace LannoTia.Stations.Domain.Assistant
{
    public enum SolderingStatus
    {
        Calibrating = 0,
        Waiting,
        Ready,
        Soldering
    };
}
