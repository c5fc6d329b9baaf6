/*
 * Holds what is known about one connected station: the search mode, serial port or TCP link, the
 * two device numbers, the frame and command protocols, model, software and hardware versions, and
 * boot flag.
 */
using LannoTia.Helpers.IO;
using LannoTia.Helpers.Net;
using EvsaTix.Station;
using StationsMILEVIA;

namespace LannoTia.Modules.SearchMILEVIA
{
    internal class CConnectionData
    {
        public SearchMode Mode;
        public MILEVIASerialPort pSerialPort;
        public TCPHelper pWinSock;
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
