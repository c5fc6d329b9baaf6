/*
 * Tests the solder feeder's protocol 02 frames through a loopback station in two ways. StatusRead
 * and ProgramRead pair a ReceiveFrame02_SF and a SendFrame02_SF on one link with shared
 * StationData and PortData. Each sends a read, answers it by hand through Answer and checks the
 * decoded values and the raised topics. SetterSendsWriteThenReadBack instead builds a whole
 * CStation_SF over a Serve handler that keeps written values. It then checks the order and payload
 * of the frames one setter call produces.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using LannoTia.Search.Domain;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Application.Events;
using LannoTia.Stations.Application.Frames.Receive;
using LannoTia.Stations.Application.Frames.Send;
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Thermocouple;
using LannoTia.Stations.Domain.TinDispenser;
using LannoTia.Stations.SoldStation.Constants;
using LannoTia.Tests.Communication;
using Xunit;
using static LannoTia.Tests.Expect;

namespace LannoTia.Tests.Stations
{
    /// <summary>
    /// Solder feeder (SF): a status read and a program read answered by the station update the
    /// station data and reach the subscribers as their topics, and a setter sends its write, its
    /// read-back and the transaction mark.
    /// </summary>
    public class SolderFeederTests
    {
        /// <summary>
        /// The receiver writes decoded replies into these shared objects, and the asserts read them
        /// back from the same instances.
        /// </summary>
        private readonly StationData _stationData = new StationData();
        private readonly PortData[] _portData = { new PortData(1, 3) };

        public SolderFeederTests()
        {
            // Every recorder returned by Subscribe is created with this per-instance UUID.
            _stationData.Info.UUID = Guid.NewGuid().ToString("N");
        }

        /// <summary>A recorder of this station's events, subscribed until the test ends.</summary>
        private StationEvents Subscribe()
        {
            var events = new StationEvents(_stationData.Info.UUID);
            StationMessageMonitor.GetInstance().Subscribe(events);
            return events;
        }

        /// <summary>Reads the request the library sent and answers it with the same command.</summary>
        private static StationFrame Answer(LoopbackStation station, byte[] reply)
        {
            // A null frame means nothing was sent and fails the test before any reply goes out.
            var request = station.ReadFrame();
            Assert.NotNull(request);
            // The answer keeps the request's command and FID, so it is returned with the request
            // for the caller to check.
            station.Reply(new StationFrame { Command = request.Command, FID = request.FID, Data = reply, IsResponse = true });
            return request;
        }

        [Fact]
        public void StatusRead()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            _ = new ReceiveFrame02_SF(_stationData, new ExternalTC[0], _portData, station.Com, LoopbackStation.STATION);
            var send = new SendFrame02_SF(_stationData, _portData, station.Com, LoopbackStation.STATION);
            var feeding = Subscribe();
            // The mode is set before the read, matching the continuous mode that the reply's
            // length is described with.
            _portData[0].ToolStatus.DispenserMode = DispenserMode.CONTINUOUS;

            // Feeding on, 300 mm fed so far (continuous mode).
            send.ReadFeeding();
            // In the reply, 1 is the feeding flag and 2C 01, read low byte first, is 300, which is
            // expected back as 300 mm. The two trailing zeros are not checked.
            var request = Answer(station, new byte[] { 1, 0x2C, 0x01, 0, 0 });

            // The feeding status request carries no data bytes.
            Assert.Equal(StationCommand.SF.FeedingStatus, request.Command);
            Assert.Empty(request.Data);
            var e = feeding.WaitFor("feeding");
            Assert.NotNull(e);
            // The topic value is a bool, and the event names port index 0.
            Assert.Equal(true, e.Value.value);
            Assert.Equal(0, e.Value.e.StationPort);
            Assert.Equal(OnOff._ON, _portData[0].ToolStatus.FeedingState);
            Assert.Equal(300, _portData[0].ToolStatus.FeedingLength.ToMillimeters());
        }

        [Fact]
        public void ProgramRead()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            // CStation_SF creates the program slots before any reply.
            for (int i = 0; i < _stationData.Settings.Programs.Length; i++)
                _stationData.Settings.Programs[i] = new CProgramDispenserData();
            _ = new ReceiveFrame02_SF(_stationData, new ExternalTC[0], _portData, station.Com, LoopbackStation.STATION);
            var send = new SendFrame02_SF(_stationData, _portData, station.Com, LoopbackStation.STATION);
            // One recorder per topic: the two topics may arrive in either order.
            var mode = Subscribe();
            // Both recorders use the same UUID, and each one is later asked for a different topic.
            var selected = Subscribe();

            // Program 3: the request is the program number, the reply starts with it.
            var reply = new List<byte> { 3 };
            // The name field is eight ASCII bytes, here REFLOW padded with two spaces; the stored
            // name compares as REFLOW without them.
            reply.AddRange(Encoding.ASCII.GetBytes("REFLOW  "));
            // Six ushorts follow as BitConverter bytes in the machine's byte order, and only the
            // first four are compared below.
            foreach (ushort v in new ushort[] { 100, 50, 200, 60, 0, 0 })
                reply.AddRange(BitConverter.GetBytes(v));
            send.ReadProgram(3);
            var request = Answer(station, reply.ToArray());

            Assert.Equal(StationCommand.SF.ProgramList, request.Command);
            Assert.Equal(new byte[] { 3 }, request.Data);
            // Program number 3 lands in slot 2, so program numbers are one-based while slots are
            // zero-based.
            CProgramDispenserData program = _stationData.Settings.Programs[2];
            // No recorder waits on the program itself, so the name is polled until it appears,
            // with 3000 as the limit.
            Eventually(() => program.Name == "REFLOW", 3000);
            Assert.Equal("REFLOW", program.Name);
            Assert.Equal(OnOff._ON, program.Enabled);
            Assert.Equal(new ushort[] { 100, 50, 200, 60 }, new[] { program.Length_1, program.Speed_1, program.Length_2, program.Speed_2 });

            // The dispenser runs program 3.
            send.ReadDispenserMode();
            // The reply [PROGRAM, 3] carries both the mode and the selected program in one frame
            // and raises two topics in no fixed order.
            request = Answer(station, new byte[] { (byte)DispenserMode.PROGRAM, 3 });

            Assert.Equal(StationCommand.SF.DispenserMode, request.Command);
            // WaitFor yields null when the topic never arrives; the ?. turns that into null, which
            // fails the equality.
            Assert.Equal((int)DispenserMode.PROGRAM, mode.WaitFor("dispenser_mode")?.value);
            Assert.Equal((byte)3, selected.WaitFor("selected_program")?.value);
            Assert.Equal(DispenserMode.PROGRAM, _portData[0].ToolStatus.DispenserMode);
            // The program is stored as its number 3, not as the slot index.
            Assert.Equal(3, _stationData.Settings.SelectedProgram);
        }

        [Fact]
        public void SetterSendsWriteThenReadBack()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            var requests = new ConcurrentQueue<StationFrame>();
            var stored = new ConcurrentDictionary<byte, byte[]>();
            // The UID is preloaded under RequestGeneralData, so construction reads back these 32
            // characters.
            stored[StationCommand.SF.RequestGeneralData] = Encoding.ASCII.GetBytes("0123456789ABCDEF0123456789ABCDEF");
            // As the simulator: a write (its read plus one) stores its payload, a read returns it.
            station.Serve(request =>
            {
                requests.Enqueue(request);
                // A write stores its payload under the matching read command and answers empty, so
                // the next SpeedPackage read returns what was written.
                if (request.Command == StationCommand.SF.SpeedPackageWrite)
                {
                    stored[StationCommand.SF.SpeedPackage] = request.Data;
                    return new byte[0];
                }
                return stored.TryGetValue(request.Command, out var data) ? data : new byte[0];
            });

            var sf = new CStation_SF(new ConnectionConfiguration
            {
                Mode = SearchMode.ETH,
                StationNumDevice = LoopbackStation.STATION,
                FrameProtocol = Station.Protocol.Protocol_02,
                CommandProtocol = Station.Protocol.Protocol_02,
                StationModel = "SF_X_1",
                SoftwareVersion = "1.0",
                HardwareVersion = "1.0"
            }, station.Com);
            // Construction runs its own exchanges with the handler and must end Connected with the
            // preloaded UID.
            Assert.Equal(Station.StationState.Connected, sf.State);
            Assert.Equal("0123456789ABCDEF0123456789ABCDEF", sf.UUID);

            // Clearing here leaves only the frames of the setter call in the queue.
            requests.Clear();
            var speed = new CSpeed();
            speed.InMillimetersPerSecond(12.5);
            sf.SetPortSpeed(Port.NUM_1, speed);

            var sent = requests.ToArray();
            // One setter call produces the write, an empty read-back and ENDCommand, in that
            // order.
            Assert.Equal(new[] { StationCommand.SF.SpeedPackageWrite, StationCommand.SF.SpeedPackage, StationCommand.SF.ENDCommand },
                         sent.Select(f => f.Command).ToArray());
            // 12.5 mm/s goes out as 125 in two bytes, low byte first, which is ten times the
            // value. The read-back returns those bytes, and the getter converts them back to 12.5.
            Assert.Equal(new byte[] { 125, 0 }, sent[0].Data);
            Assert.Empty(sent[1].Data);
            Assert.Equal(12.5, sf.GetPortSpeed(Port.NUM_1).ToMillimetersPerSecond());
        }
    }
}
