/*
 * Drives the hot air station's protocol 02 sender and receiver against a loopback station. It
 * checks the bytes each request puts on the link and what each reply leaves in the shared
 * StationData, PortData and ExternalTC arrays. The constructor seeds the station data and the two
 * port tools. Connect then wires one receiver and one sender to the same link and station number,
 * and Exchange runs one request-reply round with a topic collector per expected topic. The last
 * test goes through CStation_HA instead, with a Serve handler answering as the station and keeping
 * the written flow for the read-back.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using LannoTia.Search.Domain;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Application.ContinuousMode;
using LannoTia.Stations.Application.Events;
using LannoTia.Stations.Application.Frames.Receive;
using LannoTia.Stations.Application.Frames.Send;
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Thermocouple;
using LannoTia.Tests.Communication;
using Xunit;
using static LannoTia.Stations.Domain.Ports.CStationTools;

namespace LannoTia.Tests.Stations
{
    /// <summary>
    /// Hot air station (model JTSE: one port, one external TC, tools JT and TE). Replies of the
    /// station go through the real link (LoopbackStation) into ReceiveFrame02_HA, which updates the
    /// station data and raises the topics through StationMessageMonitor.
    /// </summary>
    public class HotAirTests
    {
        /// <summary>
        /// The receiver and sender built by Connect share these objects, so a reply decoded by the
        /// receiver is exactly what the asserts read afterwards.
        /// </summary>
        private readonly StationData _stationData = new StationData();
        private readonly PortData[] _portData = { new PortData(2, 3) };
        private readonly ExternalTC[] _externalTc = { new ExternalTC() };

        public HotAirTests()
        {
            // Each test instance gets its own UUID, and every StationEvents collector in Exchange
            // is created with it.
            _stationData.Info.UUID = Guid.NewGuid().ToString("N");
            _stationData.Info.StationType = eStationType.HA;
            _stationData.Info.Model = "JTSE";
            // The two tool slots of the single port hold JT and TE, in that order.
            _portData[0].ToolSettings[0].Tool = GenericStationTools.JT;
            _portData[0].ToolSettings[1].Tool = GenericStationTools.TE;
        }

        private SendFrame02_HA Connect(LoopbackStation station)
        {
            // The receiver is not kept in a variable; only what its constructor does with
            // station.Com matters here. It uses the same data objects and station number as the
            // sender, so replies land where the tests look.
            _ = new ReceiveFrame02_HA(_stationData, _externalTc, _portData,
                new ContinuousModeQueues(CContinuousModeStatus.SpeedContinuousMode.T_10mS), station.Com, LoopbackStation.STATION);
            return new SendFrame02_HA(_stationData, _portData, station.Com, LoopbackStation.STATION);
        }

        /// <summary>
        /// Runs the request, checks what went out, answers it and returns the value of each topic
        /// raised. One collector per topic, since the topics of one reply may arrive in any order.
        /// </summary>
        private object[] Exchange(LoopbackStation station, Action request, byte command, byte[] key, byte[] reply, params string[] topics)
        {
            var collectors = topics.Select(t => new StationEvents(_stationData.Info.UUID)).ToArray();
            // All collectors subscribe before the request is sent, so an event raised by a quick
            // reply cannot be missed.
            var subscriptions = collectors.Select(c => StationMessageMonitor.GetInstance().Subscribe(c)).ToArray();
            try
            {
                request();
                var frame = station.ReadFrame();
                Assert.NotNull(frame);
                Assert.Equal(command, frame.Command);
                Assert.Equal(key, frame.Data);
                // The reply copies the request's command and FID, carries the test's payload and
                // sets IsResponse.
                station.Reply(new StationFrame { Command = frame.Command, FID = frame.FID, Data = reply, IsResponse = true });
                return topics.Select((topic, i) =>
                {
                    // Collector i waits only for topics[i]; an empty result fails the assert, with
                    // the topic name as the message.
                    var e = collectors[i].WaitFor(topic);
                    Assert.True(e.HasValue, topic);
                    return e.Value.value;
                }).ToArray();
            }
            finally
            {
                // Disposing in finally unsubscribes every collector even when an assert above
                // fails, so collectors never outlive one exchange.
                foreach (var s in subscriptions) s.Dispose();
            }
        }

        [Fact]
        public void StatusReadUpdatesThePort()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            // ReadInfoPort(Port.NUM_1) must go out as command 0x30 with the single byte 0, the
            // zero-based port index. The reply must raise the three listed topics, and only their
            // values are compared.
            var send = Connect(station);

            // 14 bytes: tool JT (internal 1), no error, 350 °C, power 250 ‰, flow 600 ‰,
            // 30 s to stop, status heater + stand, one spare byte.
            byte[] status = LoopbackStation.Hex("01 00 4E 0C 00 00 FA 00 58 02 1E 00 81 00");
            // One topic per changed value; actual temperature, power, flow and time to stop are
            // stored without one.
            Assert.Equal(new object[] { (int)GenericStationTools.JT, true, true },
                Exchange(station, () => send.ReadInfoPort(Port.NUM_1), 0x30, new byte[] { 0 }, status,
                         "connected_tool", "heater", "stand"));

            // These are worked numbers from the status bytes, read low byte first: 4E 0C is 3150,
            // FA 00 is 250, 58 02 is 600 and 1E 00 is 30. The byte 0x81 has two bits set, which
            // the asserts below expect as heater and stand on with cooling off.
            var port = _portData[0].ToolStatus;
            Assert.Equal(GenericStationTools.JT, port.ConnectedTool);
            Assert.Equal(3150, port.ActualTemp.UTI);
            Assert.Equal(250, port.Power_x_Mil);
            Assert.Equal(600, port.Flow_x_Mil);
            Assert.Equal(30, port.TimeToStop);
            Assert.Equal(OnOff._ON, port.HeaterStatus_OnOff);
            Assert.Equal(OnOff._OFF, port.CoolingStatus_OnOff);
            Assert.Equal(OnOff._ON, port.Stand_OnOff);
        }

        [Fact]
        public void SettingReadsUpdateTheToolAndThePort()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            var send = Connect(station);

            // A tool setting is asked for with [port, internal tool] (JT is 1) and answered with
            // [value, port, tool]; the HA keeps its one external TC at index 0.
            Assert.Equal((int)ToolExternalTCMode.PROTECTION,
                Exchange(station, () => send.ReadExternalTCMode(0, GenericStationTools.JT), 0x39, new byte[] { 0, 1 },
                         new byte[] { 1, 0, 1 }, "external_tc_mode")[0]);
            // The reply [1, 0, 1] is value 1, port 0 and tool 1 (JT). It is expected both as the
            // topic value, cast to int, and stored as PROTECTION in the single ExternalTC slot.
            Assert.Equal(ToolExternalTCMode.PROTECTION, _externalTc[0].Mode);

            // A port setting: [port] asked, [value u16, port] answered.
            Assert.Equal((ushort)600,
                Exchange(station, () => send.ReadSelectFlow(Port.NUM_1), 0x59, new byte[] { 0 },
                         new byte[] { 0x58, 0x02, 0 }, "selected_flow_x_mil")[0]);
            Assert.Equal(600, _portData[0].ToolStatus.SelectedFlow_x_Mil);
        }

        [Fact]
        public void SetSelectedFlowWritesThenReadsBack()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            const string uid = "0123456789ABCDEF0123456789ABCDEF";
            var received = new ConcurrentQueue<StationFrame>();
            byte[] flow = { 0, 0 };
            // The handler makes 0x5A store the first two data bytes and 0x59 return them ahead of
            // the request's port byte. A read-back therefore returns whatever the preceding write
            // stored, in the same [value u16, port] shape as above.
            station.Serve(request =>
            {
                received.Enqueue(request);
                switch (request.Command)
                {
                    case 0x1E: return Encoding.ASCII.GetBytes(uid);
                    case 0x5A: flow = request.Data.Take(2).ToArray(); return request.Data;
                    case 0x59: return flow.Concat(request.Data).ToArray();
                    case 0x06: return new byte[0];
                    default: return request.Data;
                }
            });

            // Building CStation_HA already exchanges frames with the handler. The asserts below
            // show the UID it read and the one port and two tools it reports for this model.
            var ha = new CStation_HA(new ConnectionConfiguration
            {
                StationModel = "JTSE_CAP_1",
                CommandProtocol = Station.Protocol.Protocol_02,
                FrameProtocol = Station.Protocol.Protocol_02,
                StationNumDevice = LoopbackStation.STATION,
                PCNumDevice = LoopbackStation.PC
            }, station.Com);
            Assert.Equal(uid, ha.UUID);
            Assert.Equal(1, ha.NumPorts);
            Assert.Equal(new[] { GenericStationTools.JT, GenericStationTools.TE }, ha.GetStationTools());

            var events = new StationEvents(uid);
            using var subscription = StationMessageMonitor.GetInstance().Subscribe(events);
            // Frames sent during construction are dropped, so only the frames of the setter call
            // are counted.
            received.Clear();

            ha.SetPortToolSelectedFlow(Port.NUM_1, 600);

            var sent = received.ToArray();
            // One setter call sends exactly three frames in order: the write with 600 as 58 02
            // plus port 0, the read-back for port 0, and then 0x06.
            Assert.Equal(3, sent.Length);
            Assert.Equal(0x5A, sent[0].Command);
            Assert.Equal(new byte[] { 0x58, 0x02, 0 }, sent[0].Data);
            Assert.Equal(0x59, sent[1].Command);
            Assert.Equal(new byte[] { 0 }, sent[1].Data);
            Assert.Equal(0x06, sent[2].Command);
            // The getter and the selected_flow_x_mil topic both show the value returned by the
            // read-back, and the topic is raised for port index 0.
            Assert.Equal(600, ha.GetPortToolSelectedFlow(Port.NUM_1));
            var e = events.WaitFor("selected_flow_x_mil");
            Assert.NotNull(e);
            Assert.Equal((ushort)600, e.Value.value);
            Assert.Equal(0, e.Value.e.StationPort);
            ha.Dispose();
        }
    }
}
