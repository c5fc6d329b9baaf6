/*
 * Holds a FaeUUID and FaePort next to a StationUUID and StationPort as four settable properties,
 * with no behaviour.
 */
using LannoTia.Stations.Domain.Ports;

namespace LannoTia.ColabStations.FumeExtractorAuto.Domain
{
    public class FEAutoWorkingConfiguration
    {
        public string FaeUUID { get; set; }

        public Port FaePort { get; set; }

        public string StationUUID { get; set; }

        public Port StationPort { get; set; }
    }
}
