/*
 * Carries what a searcher learned about one station to its subscriber: the transport (pSerialPort
 * for USB or pWinSock for ETH, the other left null), device numbers, protocols, model, versions
 * and boot flag.
 */
using LannoTia.Shared.SerialPorts.Domain;
using LannoTia.Shared.TcpClients.Domain;
using LannoTia.Stations.Application.Stations;

namespace LannoTia.Search.Domain
{
    internal class ConnectionConfiguration
    {
        public SearchMode Mode;
        public MILEVIASerialPort pSerialPort;
        public MILEVIATcpClient pWinSock;
        public byte PCNumDevice;
        public byte StationNumDevice;
        public Station.Protocol FrameProtocol;
        public Station.Protocol CommandProtocol;
        public string StationModel;
        public string SoftwareVersion;
        public string HardwareVersion;
        public bool BootMode;
    }
}
