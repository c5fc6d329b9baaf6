/*
 * Maximum power values per model group, as enum integers ranging from 14 to 250, plus one MIN
 * entry of 30.
 */
namespace LannoTia.Stations.Domain.Limits
{
    public enum PowerLimits
    {
        CD_CF_MAX = 130,
        CP_MAX = 80,
        CS_CV_MAX = 40,
        CDE_MAX = 150,
        DD_MAX = 150,
        DI_MAX = 130,
        DM_MAX = 160,
        HD_MAX = 250,
        NA_MAX = 14,
        CDN_MAX = 25,
        MIN = 30
    };
}
