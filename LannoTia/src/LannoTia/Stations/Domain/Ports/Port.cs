/*
 * Zero-based port indexes 0 to 3, with NO_PORT set to -1.
 */
namespace LannoTia.Stations.Domain.Ports
{
    public enum Port
    {
        NUM_1 = 0,
        NUM_2,
        NUM_3,
        NUM_4,
        NO_PORT = -1
    };
}
