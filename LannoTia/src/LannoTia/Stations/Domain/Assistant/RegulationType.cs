/*
 * Regulation modes numbered from 0 in declaration order, TNA modes first.
 */
namespace LannoTia.Stations.Domain.Assistant
{
    public enum RegulationType
    {
        TNA_Advance = 0,
        TNA_Excellent,
        PID_Variable,
        PID_Advance,
    };
}
