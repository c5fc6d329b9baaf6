/*
 * Flow bounds held as enum values: minimum 200, maximum 1000.
 */
namespace LannoTia.Stations.Domain.Limits
{
    public enum FlowLimits_FE
    {
        MAX_FLOW = 1000,
        MIN_FLOW = 200
    };
}
