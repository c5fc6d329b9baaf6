/*
 * Ground type, with soft as 0 and hard as 1.
 */
namespace LannoTia.Stations.Domain.Station
{
    public enum TypeOfGround
    {
        SoftGround = 0,
        HardGround = 1,
    }
}
