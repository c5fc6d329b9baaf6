/*
 * Tests StationCom at the byte level through a LoopbackStation: the exact bytes of protocol-01 and
 * protocol-02 frames, DLE stuffing of 0x10 and the XOR BCC, pairing a reply with its request,
 * dropping a frame with a bad BCC, answering the station's handshake, counting NACKs, and retries
 * that end in ConnectionError. Responses gathers MessageResponse events in a BlockingCollection so
 * a test can wait for one with a time-out.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;
using LannoTia.Shared.Communication.Application;
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Domain.Frames;
using Xunit;
using static LannoTia.Tests.Communication.LoopbackStation;

namespace LannoTia.Tests.Communication
{
    public class StationComTests
    {
        /// <summary>
        /// Call before Send, so a fast reply cannot raise MessageResponse before the handler is
        /// attached.
        /// </summary>
        private static BlockingCollection<(uint numstream, byte[] data, byte command, byte origin)> Responses(LoopbackStation station)
        {
            var responses = new BlockingCollection<(uint, byte[], byte, byte)>();
            station.Com.MessageResponse += (n, d, c, o) => responses.Add((n, d, c, o));
            return responses;
        }

        [Fact]
        public void AProtocol02RequestGoesOutAsDocumentedAndItsReplyCompletesIt()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            var responses = Responses(station);

            // The returned stream number is checked against the response; the target 10 is doubled
            // on the wire and BCC 59 = 19^10^01^50^01^00 over the unstuffed bytes.
            uint sent = station.Com.Send(new byte[] { 0x00 }, 0x50, STATION, false, true, StationFrame.Priority.Hight);

            // SRC 19, TGT 10 (stuffed), FID 01, CMD 50, LEN 01, DATA 00, BCC 59.
            Assert.Equal(Hex("10 02 19 10 10 01 50 01 00 59 10 03"), station.ReadRaw());
            // The reply 90 19 01 50 03 4E 0C 00 (350 °C on port 0).
            station.SendRaw(Hex("10 02 90 19 01 50 03 4E 0C 00 99 10 03"));

            // The reply's BCC 99 = 90^19^01^50^03^4E^0C^00.
            Assert.True(responses.TryTake(out var response, 2000));
            Assert.Equal(sent, response.numstream);
            Assert.Equal(0x50, response.command);
            Assert.Equal(STATION, response.origin);
            Assert.Equal(new byte[] { 0x4E, 0x0C, 0x00 }, response.data);
            // An empty send queue shows the reply completed the request, leaving nothing to
            // resend.
            Assert.Equal(0, station.Com.CountMessagesPendingToSend());
        }

        [Fact]
        public void AProtocol01FrameStuffsADataByteAndDecodesBack()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_01);

            station.Com.Send(new byte[] { 0x10, 0x01 }, 0x51, STATION, false, false, StationFrame.Priority.Hight);

            // No FID in protocol 01; the data byte 0x10 is doubled. BCC = 19^10^51^02^10^01 = 4B.
            Assert.Equal(Hex("10 02 19 10 10 51 02 10 10 01 4B 10 03"), station.ReadRaw());

            // A separate decoder turns the captured bytes back into one frame with the stuffing
            // removed.
            var decoder = new EncodeFrame(Station.Protocol.Protocol_01);
            var frames = new Queue();
            decoder.Decode(Hex("10 02 19 10 10 51 02 10 10 01 4B 10 03"), STATION, ref frames);
            var frame = (StationFrame)Assert.Single(frames);
            Assert.Equal(0x51, frame.Command);
            Assert.Equal(PC, frame.SourceDevice);
            Assert.Equal(new byte[] { 0x10, 0x01 }, frame.Data);
        }

        [Fact]
        public void AFrameWithAWrongBccIsDroppedAndTheNextOneIsRead()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            var responses = Responses(station);
            station.Com.Send(new byte[] { 0x00 }, 0x50, STATION, false, true, StationFrame.Priority.Hight);
            station.ReadRaw();

            // BCC 98 instead of 99: no response may appear within 300 ms.
            station.SendRaw(Hex("10 02 90 19 01 50 03 4E 0C 00 98 10 03"));
            Assert.False(responses.TryTake(out _, 300));

            // The same frame with the right BCC is then accepted, so the bad one did not leave the
            // decoder stuck.
            station.SendRaw(Hex("10 02 90 19 01 50 03 4E 0C 00 99 10 03"));
            Assert.True(responses.TryTake(out var response, 2000));
            Assert.Equal(0x50, response.command);
        }

        [Fact]
        public void AStationHandshakeIsAnsweredAndNacksAreCounted()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            var endBootloader = new ManualResetEventSlim();
            station.Com.EndBootloader += () => endBootloader.Set();

            // The station's HS beacon: SRC 10, TGT 0F, FID FD, CMD 00, DATA [10].
            station.SendRaw(Hex("10 02 10 10 0F FD 00 01 10 10 F3 10 03"));
            // The answer has BCC 73 = 99^10^FD^00^01^06, with target 10 doubled; the beacon's own
            // BCC F3 = 10^0F^FD^00^01^10.
            Assert.Equal(Hex("10 02 99 10 10 FD 00 01 06 73 10 03"), station.ReadRaw());

            // An empty NACK completes the frame in flight.
            station.Com.Send(new byte[0], 0x21, STATION, false, true, StationFrame.Priority.Hight);
            station.ReadRaw();
            // Command 0x15 is the ASCII NAK code; Reply addresses the frame to the PC.
            station.Reply(new StationFrame { Command = 0x15, Data = new byte[0], IsResponse = true });
            // The pause gives StationCom's reading side time to handle the NACK before the queue
            // is checked.
            Thread.Sleep(200);
            Assert.Equal(0, station.Com.CountMessagesPendingToSend());
            Assert.False(endBootloader.IsSet);

            // More than three NACKs in one second raise EndBootloader.
            for (int i = 0; i < 3; i++)
                station.Reply(new StationFrame { Command = 0x15, Data = new byte[] { 0x01, 0x50, 0, 0, 0 }, IsResponse = true });
            Assert.True(endBootloader.Wait(2000));
        }

        [Fact]
        public void AnUnansweredRequestIsRetriedThenRaisesTheConnectionError()
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            var error = new ManualResetEventSlim();
            station.Com.ConnectionError += () => error.Set();

            station.Com.Send(new byte[0], 0x21, STATION, false, true, StationFrame.Priority.Hight);

            // Five tries of 500 ms, each the same frame with the same FID.
            var first = station.ReadRaw();
            // Command 21 with no data: BCC 29 = 19^10^01^21^00.
            Assert.Equal(Hex("10 02 19 10 10 01 21 00 29 10 03"), first);
            // The resend comes within 1500 ms, byte for byte the same, FID included.
            Assert.Equal(first, station.ReadRaw(1500));
            Assert.False(error.IsSet);
            // Five tries of 500 ms take about 2.5 s, inside the 4 s wait.
            Assert.True(error.Wait(4000));
        }
    }
}
