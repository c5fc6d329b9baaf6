/*
 * Flow bounds held as enum values: minimum 100, maximum 1000.
 */
namespace LannoTia.Stations.Domain.Limits
{
    public enum FlowLimits_HA
    {
        MAX_FLOW = 1000,
        MIN_FLOW = 100
    };
}
