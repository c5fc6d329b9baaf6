// Stand-in for the soldering stations (a device): the transports. A serial station talks on a pty
// (one end of a socat pair); an Ethernet station listens on TCP and answers the UDP discovery
// broadcast on 64667 from a socket bound to its TCP port, which is where the library connects.
using System;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StationSimulator
{
    internal sealed class SerialLink : ILink
    {
        private readonly SerialPort _port;

        public SerialLink(string path)
        {
            // Parity.None on the station side: a pty carries no parity, and None always reopens.
            _port = new SerialPort(path, 500000, Parity.None, 8, StopBits.One)
            {
                Handshake = Handshake.None, WriteTimeout = 200, ReadTimeout = 50, Encoding = Encoding.Latin1,
            };
            _port.Open();
        }

        public bool Connected => _port.IsOpen;

        public void Send(byte[] data)
        {
            try { _port.Write(data, 0, data.Length); }
            catch (Exception e) when (e is TimeoutException || e is InvalidOperationException || e is System.IO.IOException) { }
        }

        public void Drop() { }

        public void Run(Sim sim)
        {
            byte[] buf = new byte[1024];
            while (_port.IsOpen)
            {
                try
                {
                    int n = _port.BytesToRead;
                    if (n == 0) { Thread.Sleep(2); continue; }
                    n = _port.Read(buf, 0, Math.Min(n, buf.Length));
                    sim.OnBytes(buf.AsSpan(0, n).ToArray());
                }
                catch (TimeoutException) { }
                catch (Exception e) when (e is InvalidOperationException || e is System.IO.IOException)
                {
                    sim.Log("serial: " + e.Message);
                    Thread.Sleep(100);
                }
            }
        }
    }

    internal sealed class TcpLink : ILink
    {
        private readonly TcpListener _listener;
        private TcpClient _client;
        private readonly object _sendLock = new object();
        public Func<bool> Refuse = () => false;

        public TcpLink(IPAddress bind, int port)
        {
            _listener = new TcpListener(bind, port);
            _listener.Start();
        }

        public bool Connected => _client?.Connected == true;

        public void Send(byte[] data)
        {
            lock (_sendLock)
            {
                try { _client?.GetStream().Write(data, 0, data.Length); }
                catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException || e is InvalidOperationException) { Drop(); }
            }
        }

        public void Drop()
        {
            try { _client?.Close(); } catch (Exception) { }
            _client = null;
        }

        public void Run(Sim sim)
        {
            byte[] buf = new byte[1024];
            while (true)
            {
                TcpClient c = _listener.AcceptTcpClient();
                if (Refuse()) { c.Close(); continue; }
                Drop();
                c.NoDelay = true;
                c.GetStream().WriteTimeout = 200;
                _client = c;
                sim.Log("TCP: PC connected from " + c.Client.RemoteEndPoint);
                sim.OnConnected();
                try
                {
                    int n;
                    while ((n = c.GetStream().Read(buf, 0, buf.Length)) > 0)
                        sim.OnBytes(buf.AsSpan(0, n).ToArray());
                }
                catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException || e is InvalidOperationException) { }
                if (_client == c) { Drop(); sim.Log("TCP: connection closed"); sim.OnConnected(); }
            }
        }
    }

    /// <summary>Answers "MILEVIA_STATIONS_SEARCH" (SearchStationsPhysicalEthDiscovery): the reply
    /// needs at least 8 ':'-separated fields, the first being the search word; the library takes the
    /// reply's source address and port as the TCP endpoint, so it is sent from the TCP port.
    /// Fields: MILEVIA_STATIONS_SEARCH:model:name:uuid:ip:tcpPort:sw:hw.</summary>
    internal sealed class UdpResponder
    {
        private const string SEARCH = "MILEVIA_STATIONS_SEARCH";
        private readonly UdpClient _listen, _reply;

        public UdpResponder(IPAddress bind, int discoveryPort, int tcpPort)
        {
            _listen = new UdpClient(new IPEndPoint(bind, discoveryPort));
            _reply = tcpPort == discoveryPort ? _listen : new UdpClient(new IPEndPoint(bind, tcpPort));
        }

        public void Run(Sim sim, Func<string> answer)
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try { data = _listen.Receive(ref from); }
                catch (SocketException) { continue; }
                string text = Encoding.UTF8.GetString(data);
                if (text != SEARCH) continue;
                string reply = answer();
                if (reply == null) continue;
                byte[] r = Encoding.UTF8.GetBytes(SEARCH + ":" + reply);
                _reply.Send(r, r.Length, from);
                sim.Log($"UDP: answered the search from {from}");
            }
        }
    }
}
