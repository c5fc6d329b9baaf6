using System.Collections;
using System.Text;
using LannoTia.Shared.Communication.Application;
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Domain.Frames;

namespace LannoTia.Search.Infrastructure
{
    /// <summary>
    /// Handshake that turns an open port or socket into a station connection. The station speaks
    /// first, the subclass feeds what it reads through ParseDataReceived:
    ///   protocol 02: station HS (0x00, data [station number]) - PC answers 0x00 [0x06] as a
    ///                response, as StationCom does, and asks for the firmware (0x21);
    ///   protocol 01: station NAK (0x15) - PC sends its HS (0x00, FID 0xFD) and waits for the
    ///                station's ACK (0x06) before it asks for the firmware (0x21);
    ///   both:        the 0x21 reply "protocol:model:software:hardware" completes the handshake.
    /// Each subclass closes the link when a waiting state outlives one of its ticks.
    /// </summary>
    internal abstract class SearchStationsPhysical
    {
        protected enum StatusConnect { WaitSearch, Search, StopSearch, WaitNAKorHS, WaitACKofHS, RetryHS, WaitACK, WaitNum, WaitFW }

        /// <summary>The PC's device number, as the handshake of the earlier search sent it.</summary>
        private const byte PC_NUM_DEVICE = 25;
        private const byte FID_HANDSHAKE = 0xFD;
        private const byte FID_FIRMWARE = 0x01;
        private const byte CMD_HANDSHAKE = 0x00;
        private const byte CMD_ACK = 0x06;
        private const byte CMD_NACK = 0x15;
        private const byte CMD_FIRMWARE = 0x21;
        private const byte STATION_NUMBER_MASK = 0x70;

        protected StatusConnect _statusConnect;
        protected EncodeFrame _frameDataIn01 = new EncodeFrame(Station.Protocol.Protocol_01);
        protected EncodeFrame _frameDataOut01 = new EncodeFrame(Station.Protocol.Protocol_01);
        protected EncodeFrame _frameDataIn02 = new EncodeFrame(Station.Protocol.Protocol_02);
        protected EncodeFrame _frameDataOut02 = new EncodeFrame(Station.Protocol.Protocol_02);
        protected Station.Protocol _conection_FrameProtocol;
        protected byte _pcNumDevice = PC_NUM_DEVICE;
        protected byte _stationNumDevice;

        protected abstract void SendBytes(byte[] _bytes);
        protected abstract byte[] ReadBytes(int numBytes = 0);
        protected abstract void CloseConnection();
        protected abstract void RaiseNewConnection(Station.Protocol commandProtocol, string sStationModel, string SoftwareVersion, string HardwareVersion, bool bootMode);

        /// <summary>
        /// Reads what has arrived and moves the handshake on. Until the frame protocol is known
        /// the bytes go through both decoders.
        /// </summary>
        protected void ParseDataReceived()
        {
            byte[] data = ReadBytes();
            if (data == null || data.Length == 0)
                return;

            if (_conection_FrameProtocol != Station.Protocol.Protocol_01)
            {
                Queue frames = new Queue();
                _frameDataIn02.Decode(data, _pcNumDevice, ref frames);
                foreach (StationFrame frame in frames)
                    ProcessFrame(frame, Station.Protocol.Protocol_02);
            }
            if (_conection_FrameProtocol != Station.Protocol.Protocol_02)
            {
                Queue frames = new Queue();
                _frameDataIn01.Decode(data, _pcNumDevice, ref frames);
                foreach (StationFrame frame in frames)
                    ProcessFrame(frame, Station.Protocol.Protocol_01);
            }
        }

        private void ProcessFrame(StationFrame frame, Station.Protocol frameProtocol)
        {
            switch (_statusConnect)
            {
                case StatusConnect.WaitNAKorHS:
                    if (frameProtocol == Station.Protocol.Protocol_02 && frame.Command == CMD_HANDSHAKE && !frame.IsResponse)
                    {
                        _conection_FrameProtocol = frameProtocol;
                        _stationNumDevice = (byte)(frame.SourceDevice & STATION_NUMBER_MASK);
                        Send(new StationFrame { Command = CMD_HANDSHAKE, FID = FID_HANDSHAKE, TargetDevice = frame.SourceDevice, Data = new byte[] { CMD_ACK }, IsResponse = true });
                        SendFirmwareQuery();
                    }
                    else if (frameProtocol == Station.Protocol.Protocol_01 && frame.Command == CMD_NACK)
                    {
                        _conection_FrameProtocol = frameProtocol;
                        _stationNumDevice = (byte)(frame.SourceDevice & STATION_NUMBER_MASK);
                        Send(new StationFrame { Command = CMD_HANDSHAKE, FID = FID_HANDSHAKE, TargetDevice = _stationNumDevice, Data = new byte[] { _stationNumDevice } });
                        _statusConnect = StatusConnect.WaitACKofHS;
                    }
                    break;
                case StatusConnect.WaitACKofHS:
                    if (frame.Command == CMD_ACK)
                        SendFirmwareQuery();
                    break;
                case StatusConnect.WaitFW:
                    if (frame.Command == CMD_FIRMWARE && frame.Data != null)
                    {
                        string[] fields = Encoding.UTF8.GetString(frame.Data).Split(':');
                        if (fields.Length < 4)
                            break;
                        Station.Protocol commandProtocol = fields[0] == "01" ? Station.Protocol.Protocol_01 : Station.Protocol.Protocol_02;
                        // Back to Search: the USB worker then finds its port taken and stops, the
                        // Ethernet search goes on with the next endpoint.
                        _statusConnect = StatusConnect.Search;
                        RaiseNewConnection(commandProtocol, fields[1], fields[2], fields[3], false);
                    }
                    break;
            }
        }

        private void SendFirmwareQuery()
        {
            Send(new StationFrame { Command = CMD_FIRMWARE, FID = FID_FIRMWARE, TargetDevice = _stationNumDevice, Data = new byte[0] });
            _statusConnect = StatusConnect.WaitFW;
        }

        private void Send(StationFrame frame)
        {
            EncodeFrame encode = _conection_FrameProtocol == Station.Protocol.Protocol_01 ? _frameDataOut01 : _frameDataOut02;
            encode.Reset();
            if (encode.Encode(frame, _pcNumDevice))
                SendBytes(encode.GetStuffedFrame());
        }
    }
}
