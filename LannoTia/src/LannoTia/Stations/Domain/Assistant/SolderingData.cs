/*
 * Pairs a power reading with a temperature reading, both as doubles.
 */
namespace LannoTia.Stations.Domain.Assistant
{
    public struct SolderingData
    {
        public double Power;
        public double Temperature;
    };
}
