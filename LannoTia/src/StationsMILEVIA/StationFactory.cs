/*
 * Builds the Station object for a found connection. A boot-mode device on Protocol_01 gets a
 * CStation_Boot on its raw serial port. Any other device is typed through the configuration for
 * its reported model and built as one of six station classes on a new Station_Com.
 */
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Modules.SearchMILEVIA;

namespace StationsMILEVIA
{
    public static class StationFactory
    {
        internal static Station CreateStation(CConnectionData connectionData, bool initializeAssistant)
        {
            // Si el equipo está en modo BOOT y el conjunto de comandos es el básico
            // tenemos una reprogramación para la conexión serie.
            if (connectionData.BootMode && connectionData.CommandProtocol == Station.Protocol.Protocol_01)
            {
                // No Station_Com is made on this path; the boot station is given the underlying
                // serial port directly.
                return new CStation_Boot(connectionData.SoftwareVersion, connectionData.HardwareVersion, connectionData.pSerialPort._serialPort);
            }

            // The station type comes from the configuration looked up by model name, not from the
            // device.
            var data = new DataMILEVIA.CStationsConfiguration(new DataMILEVIA.CModelData(connectionData.StationModel).Model);
            var com = new Station_Com(connectionData);

            Station station = null;

            switch (data.StationType)
            {
                case EvsaTix.Station.eStationType.SOLD: station = new CStation_SOLD(connectionData, com, initializeAssistant); break;
                case EvsaTix.Station.eStationType.HA: station = new CStation_HA(connectionData, com, initializeAssistant); break;
                case EvsaTix.Station.eStationType.SF: station = new CStation_SF(connectionData, com, initializeAssistant); break;
                case EvsaTix.Station.eStationType.FE: station = new CStation_FE(connectionData, com, initializeAssistant); break;
                case EvsaTix.Station.eStationType.PH: station = new CStation_PH(connectionData, com, initializeAssistant); break;
                case EvsaTix.Station.eStationType.CL: station = new CStation_CL(connectionData, com, initializeAssistant); break;
            }

            // Types without a case leave station null, so callers get null back.
            return station;
        }
    }
}
