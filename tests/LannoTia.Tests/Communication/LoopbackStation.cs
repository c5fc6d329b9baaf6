using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Search.Domain;
using LannoTia.Shared.Communication.Application;
using LannoTia.Shared.TcpClients.Domain;
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Domain.Frames;

namespace LannoTia.Tests.Communication
{
    /// <summary>
    /// The station end of a loopback TCP link to a StationCom: raw bytes in both directions, and
    /// frames decoded with the library's own EncodeFrame.
    /// </summary>
    internal sealed class LoopbackStation : IDisposable
    {
        public const byte PC = 0x19;
        public const byte STATION = 0x10;

        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Socket _socket;
        private readonly EncodeFrame _decoder;
        private readonly EncodeFrame _encoder;
        private readonly BlockingCollection<byte[]> _chunks = new BlockingCollection<byte[]>();
        public StationCom Com { get; }

        public LoopbackStation(Station.Protocol protocol)
        {
            _decoder = new EncodeFrame(protocol);
            _encoder = new EncodeFrame(protocol);
            _listener.Start();
            var client = new MILEVIATcpClient((IPEndPoint)_listener.LocalEndpoint);
            Assert(client.Connect());
            _socket = _listener.AcceptSocket();
            Com = new StationCom(new ConnectionConfiguration
            {
                Mode = SearchMode.ETH,
                pWinSock = client,
                PCNumDevice = PC,
                StationNumDevice = STATION,
                FrameProtocol = protocol
            });
            new Thread(ReadLoop) { IsBackground = true }.Start();
        }

        private static void Assert(bool ok)
        {
            if (!ok) throw new InvalidOperationException("loopback connect failed");
        }

        private void ReadLoop()
        {
            var buffer = new byte[1024];
            try
            {
                int n;
                while ((n = _socket.Receive(buffer)) > 0)
                    _chunks.Add(buffer.Take(n).ToArray());
            }
            catch (Exception) { }
        }

        /// <summary>The next bytes the PC sent, or an empty array after the time-out.</summary>
        public byte[] ReadRaw(int timeoutMs = 2000)
        {
            return _chunks.TryTake(out var chunk, timeoutMs) ? chunk : new byte[0];
        }

        private readonly Queue _frames = new Queue();
        private StationFrame _lastFrame;

        /// <summary>
        /// The next frame the PC sent. A resend of the frame before it (same command, FID and data:
        /// the PC resends after 500 ms without a reply) is skipped.
        /// </summary>
        public StationFrame ReadFrame(int timeoutMs = 2000)
        {
            var until = DateTime.Now.AddMilliseconds(timeoutMs);
            while (DateTime.Now < until)
            {
                if (_frames.Count == 0)
                {
                    var frames = _frames;
                    _decoder.Decode(ReadRaw((int)Math.Max(1, Math.Min(int.MaxValue, (until - DateTime.Now).TotalMilliseconds))), STATION, ref frames);
                    continue;
                }
                var frame = (StationFrame)_frames.Dequeue();
                bool resend = _lastFrame != null && frame.Command == _lastFrame.Command && frame.FID == _lastFrame.FID
                              && frame.Data.SequenceEqual(_lastFrame.Data);
                _lastFrame = frame;
                if (!resend)
                    return frame;
            }
            return null;
        }

        public void SendRaw(byte[] bytes) => _socket.Send(bytes);

        public void Reply(StationFrame frame)
        {
            frame.TargetDevice = PC;
            _encoder.Encode(frame, STATION);
            SendRaw(_encoder.GetStuffedFrame());
        }

        /// <summary>
        /// Answers every request from now on with a frame of the same command carrying what
        /// <paramref name="answer"/> returns for it.
        /// </summary>
        public void Serve(Func<StationFrame, byte[]> answer)
        {
            new Thread(() =>
            {
                StationFrame request;
                while ((request = ReadFrame(int.MaxValue)) != null)
                    Reply(new StationFrame { Command = request.Command, FID = request.FID, Data = answer(request), IsResponse = true });
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            Com.Dispose();
            _socket.Dispose();
            _listener.Stop();
        }

        public static byte[] Hex(string hex) => hex.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => Convert.ToByte(x, 16)).ToArray();
    }
}
