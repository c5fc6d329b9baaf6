/*
 * Turns a connection configuration into a station object. Boot-mode connections on Protocol_01 get
 * a boot station built directly on the serial port. Every other connection has its model parsed to
 * pick a station type, and one StationCom built from the same configuration is passed into the
 * matching station subclass.
 */
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Search.Domain;
using LannoTia.Stations.Application.Features;
using LannoTia.Stations.Domain;
using LannoTia.Stations.Domain.Station;

namespace LannoTia.Stations.Application.Stations
{
    public static class StationFactory
    {
        internal static Station CreateStation(ConnectionConfiguration connectionData)
        {
            // Boot data
            if (connectionData.BootMode && connectionData.CommandProtocol == Station.Protocol.Protocol_01)
            {
                return new CStation_Boot(connectionData.SoftwareVersion, connectionData.HardwareVersion, connectionData.pSerialPort._serialPort);
            }
            // Create a MILEVIA station
            var portsToolsCreator = new PortsToolsInitializer(new ModelParser(connectionData.StationModel).Model);
            // The communication object is created before the type is known, so it exists even when
            // no case matches.
            var stationCommunication = new StationCom(connectionData);

            Station station = null;
            switch (portsToolsCreator.StationType)
            {
                case eStationType.SOLD:
                    {
                        station = new CStation_SOLD(connectionData, stationCommunication);
                        break;
                    }
                case eStationType.HA:
                    {
                        station = new CStation_HA(connectionData, stationCommunication);
                        break;
                    }
                case eStationType.SF:
                    {
                        station = new CStation_SF(connectionData, stationCommunication);
                        break;
                    }
                case eStationType.FE:
                    {
                        station = new CStation_FE(connectionData, stationCommunication);
                        break;
                    }
                case eStationType.PH:
                    {
                        station = new CStation_PH(connectionData, stationCommunication);
                        break;
                    }
                case eStationType.CL:
                    {
                        station = new CStation_CL(connectionData, stationCommunication);
                        break;
                    }
            }

            // If the station type matches none of the six cases, this returns null, so callers
            // must handle a null station.
            return station;
        }
    }
}
