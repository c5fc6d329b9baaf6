/*
 * Checks, for soldering stations on protocols 01 and 02, the preheater, the fume extractor and the
 * cleaner, that a reply to a read request updates the station or port data and raises the matching
 * topic. Each test opens a LoopbackStation, builds a receive-frame object and a send-frame object
 * over the same StationCom, and runs Exchange for one or two reads. The receive object is not
 * stored; the asserts on _stationData and _portData depend on it acting on frames that arrive at
 * station.Com. Exchange sends through the send object, answers at the station end and waits on the
 * StationEvents subscriber for the topic.
 */
using System;
using LannoTia.Stations.Application.Events;
using LannoTia.Stations.Application.Frames.Receive;
using LannoTia.Stations.Application.Frames.Send;
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Thermocouple;
using LannoTia.Shared.App.Domain;
using Xunit;

namespace LannoTia.Tests.Communication
{
    /// <summary>
    /// For each station type, a status read and a setting read answered by the station update the
    /// station data and reach the subscribers as their topics.
    /// </summary>
    public class FrameReplyTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so every test starts with fresh station data
        /// and a single fresh port.
        /// </summary>
        private readonly StationData _stationData = new StationData();
        private readonly PortData[] _portData = { new PortData(1, 3) };
        private readonly StationEvents _events;
        private readonly IDisposable _subscription;

        public FrameReplyTests()
        {
            // A new UUID per instance gives the StationEvents built from it an identity of its own
            // on the shared StationMessageMonitor instance.
            _stationData.Info.UUID = Guid.NewGuid().ToString("N");
            _events = new StationEvents(_stationData.Info.UUID);
            _subscription = StationMessageMonitor.GetInstance().Subscribe(_events);
        }

        /// <summary>Runs the request, answers it with the data and returns the value of the topic raised.</summary>
        private object Exchange(LoopbackStation station, Action request, byte[] reply, string topic)
        {
            request();
            var frame = station.ReadFrame();
            // The reply copies Command and FID from the request so StationCom pairs it with the
            // pending request; reply holds only the payload the parser reads.
            station.Reply(new StationFrame { Command = frame.Command, FID = frame.FID, Data = reply, IsResponse = true });
            // WaitFor yields null when no event arrives, which the NotNull below turns into a
            // failure.
            var e = _events.WaitFor(topic);
            Assert.NotNull(e);
            return e.Value.value;
        }

        [Fact]
        public void SolderingProtocol02()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            _ = new ReceiveFrame02_k20_SOLD(_stationData, new ExternalTC[0], _portData, null, station.Com, LoopbackStation.STATION);
            var send = new SendFrame02_k20_SOLD(_stationData, _portData, station.Com, LoopbackStation.STATION);

            // Error byte 3 comes back as topic value 3 and is stored as StationError 3.
            Assert.Equal(3, Exchange(station, () => send.ReadStationError(), new byte[] { 3 }, "error_station"));
            Assert.Equal((StationError)3, _stationData.Status.ErrorStation);
            // Little-endian 4E 0C is 0x0C4E = 3150 UTI, 350 °C at 9 UTI per degree; the third byte
            // is the port, as protocol-02 replies carry the key after the value.
            Assert.Equal(3150, Exchange(station, () => send.ReadSelectTemp(Port.NUM_1), new byte[] { 0x4E, 0x0C, 0 }, "selected_temp"));
            Assert.Equal(3150, _portData[0].ToolStatus.SelectedTemp.UTI);
        }

        [Fact]
        public void SolderingProtocol01()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_01);
            _ = new ReceiveFrame01_SOLD(_stationData, new ExternalTC[0], _portData, null, station.Com, LoopbackStation.STATION);
            var send = new SendFrame01_SOLD(_stationData, _portData, station.Com, LoopbackStation.STATION);

            Assert.Equal(2, Exchange(station, () => send.ReadStationError(), new byte[] { 2 }, "error_station"));
            // Protocol 01 replies carry only the value: 8C 0A is 0x0A8C = 2700 UTI, 300 °C, with
            // no port byte.
            Assert.Equal(2700, Exchange(station, () => send.ReadSelectTemp(Port.NUM_1), new byte[] { 0x8C, 0x0A }, "selected_temp"));
            Assert.Equal(2700, _portData[0].ToolStatus.SelectedTemp.UTI);
        }

        [Fact]
        public void Preheater()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            _ = new ReceiveFrame02_PH(_stationData, new ExternalTC[0], _portData, null, station.Com, LoopbackStation.STATION);
            var send = new SendFrame02_PH(_stationData, _portData, station.Com, LoopbackStation.STATION);

            Assert.Equal(1, Exchange(station, () => send.ReadStationError(), new byte[] { 1 }, "error_station"));
            // F4 01 is 500 per mille; the topic value is a boxed ushort, so the expected value is
            // cast to ushort for the object comparison to match.
            Assert.Equal((ushort)500, Exchange(station, () => send.ReadSelectPower(Port.NUM_1), new byte[] { 0xF4, 0x01, 0 }, "selected_power"));
            Assert.Equal(500, _portData[0].ToolStatus.SelectedPower_x_mil);
        }

        [Fact]
        public void FumeExtractor()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            _ = new ReceiveFrame02_FE(_stationData, new ExternalTC[0], _portData, station.Com, LoopbackStation.STATION);
            var send = new SendFrame02_FE(_stationData, _portData, station.Com, LoopbackStation.STATION);

            // 2C 01 is 0x012C = 300.
            Assert.Equal((ushort)300, Exchange(station, () => send.ReadFilterStatus(), new byte[] { 0x2C, 0x01 }, "filter_status"));
            Assert.Equal(300, _portData[0].ToolStatus.FilterStatus);
            Assert.Equal(2, Exchange(station, () => send.ReadSuctionLevel(), new byte[] { 2 }, "suction_level"));
            Assert.Equal((SuctionLevel)2, _portData[0].ToolStatus.SuctionLevel);
        }

        [Fact]
        public void Cleaner()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            _ = new ReceiveFrame02_CL(_stationData, new ExternalTC[0], _portData, station.Com, LoopbackStation.STATION);
            var send = new SendFrame02_CL(_stationData, _portData, station.Com, LoopbackStation.STATION);

            // A motors byte of 1 surfaces as true on the topic and as OnOff._ON in the tool
            // status.
            Assert.Equal(true, Exchange(station, () => send.ReadMotorsState(), new byte[] { 1 }, "motors"));
            Assert.Equal(OnOff._ON, _portData[0].ToolStatus.MotorsOn);
            // The cleaner mode lands in the first tool settings entry, not in the tool status.
            Assert.Equal(2, Exchange(station, () => send.ReadCleanerMode(), new byte[] { 2 }, "cleaner_mode"));
            Assert.Equal((CleanerMode)2, _portData[0].ToolSettings[0].CleanerMode);
        }
    }
}
