/*
 * Connects over TCP to stations announced by UDP discovery, one endpoint at a time, and hands each
 * identified connection to NewConnection listeners. A background loop wakes every 3 seconds and
 * holds a lock that the socket receive callback also takes, so the loop's state changes and the
 * inherited parsing never interleave. On each tick the loop pulls a batch of endpoints from
 * CSearchStationsUDP, skips endpoints already in the shared TcpClientOpened registry, and opens
 * and registers the next one. It resets the inherited frame state before the handshake starts, and
 * any handshake still pending at the next tick counts as timed out and is closed.
 */
using MILEVIALib.Net;
using StationsMILEVIA;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace LannoTia.Modules.SearchMILEVIA
{
    internal class CSearchStationsTCP : CSearchStations
    {
        /// <summary>
        /// Also the period of the search loop, so a handshake has about 3000 ms, one tick, before
        /// the loop treats it as timed out.
        /// </summary>
        private const int MS_WAIT_STATION_RESPONSE = 3000;//Max time to connect a station

        private CSearchStationsUDP m_SearchStationdUDP;
        /// <summary>
        /// The current candidate connection; it is set to null once handed to a listener so that
        /// the shutdown path does not dispose it.
        /// </summary>
        private Helpers.Net.TCPHelper m_tcpPort;

        /// <summary>
        /// The latest received buffer, replaced on each receive and read back through ReadBytes
        /// while the inherited parser runs.
        /// </summary>
        private byte[] m_DataIn;

        internal delegate void NewConnectionEventHandler(CConnectionData connectionData);
        internal event NewConnectionEventHandler NewConnection
        {
            add { NewConnectionEvent += value; }
            remove { NewConnectionEvent -= value; }
        }
        private NewConnectionEventHandler NewConnectionEvent;

        internal delegate void NoConnectionOnPortEventHandler(string Port);
        internal event NoConnectionOnPortEventHandler NoConnectionOnPort
        {
            add { NoConnectionOnPortEvent += value; }
            remove { NoConnectionOnPortEvent -= value; }
        }
        private NoConnectionOnPortEventHandler NoConnectionOnPortEvent;
        /// <summary>
        /// Cleared by Dispose; the loop sees the change only after its current sleep ends.
        /// </summary>
        private bool m_ThreadSearchStationsAlive = true;
        /// <summary>
        /// Endpoints still pending from the latest discovery batch; the head of the list is tried
        /// and removed on each Search tick.
        /// </summary>
        private List<IPEndPoint> m_PortsList = new List<IPEndPoint>();
        /// <summary>
        /// Shared by the search loop and the receive callback so that state transitions and parsing
        /// run one at a time.
        /// </summary>
        protected object m_LockParseDataReceived = new object();

        public CSearchStationsTCP()
        {
            Initialize();
        }

        private void Initialize()
        {
            m_SearchStationdUDP = new CSearchStationsUDP();
            Task.Run(() => SearchProcess());
        }

        public void Dispose()
        {
            m_ThreadSearchStationsAlive = false;
        }

        private void SearchProcess()
        {
            while (m_ThreadSearchStationsAlive)
            {
                lock (m_LockParseDataReceived)
                {
                    switch (m_StatusConnect)
                    {
                        case StatusConnect.WaitSearch:
                            // Takes only the stations found since the previous call. An empty
                            // batch returns the loop here on the next tick, so a quiet network is
                            // polled every two ticks, about 6 s.
                            m_PortsList = m_SearchStationdUDP.GetDiscoveredStations();
                            m_StatusConnect = StatusConnect.Search;
                            break;
                        case StatusConnect.Search:
                            if(m_PortsList.Count == 0)
                            {
                                m_StatusConnect = StatusConnect.WaitSearch;
                                break;
                            }
                            // An endpoint already registered as open is not connected again and is
                            // only dropped from the list.
                            if (!Helpers.Net.TcpClientOpened.Instance.Contains(m_PortsList[0].ToString()))
                            {
                                m_tcpPort = new Helpers.Net.TCPHelper(m_PortsList[0]);
                                m_tcpPort.DataReceived += WinSockIn_DataReceived;
                                if (m_tcpPort.Connect())
                                {
                                    Helpers.Net.TcpClientOpened.Instance.Add(m_tcpPort.HostEndPoint.ToString(), m_tcpPort.HostEndPoint);
                                    m_StatusConnect = StatusConnect.WaitNAKorHS;
                                    // Clears frame state left over from an earlier candidate
                                    // before any bytes from this station are parsed.
                                    m_FrameDataIn01.Reset();
                                    m_FrameDataOut01.Reset();
                                    m_FrameDataIn02.Reset();
                                    m_FrameDataOut02.Reset();
                                    m_Conection_FrameProtocol = Station.Protocol.Protocol_undefined;//Wait NAK
                                }
                                else
                                {
                                    m_StatusConnect = StatusConnect.Search;
                                    CloseConnection();
                                }
                            }
                            // Runs on every path, so each endpoint gets one attempt per batch. For
                            // example, with three endpoints the third is tried two ticks, about 6
                            // s, after the first.
                            m_PortsList.RemoveAt(0);
                            break;
                        // The inherited handshake sets these waiting states, so finding one here
                        // means the station did not complete its step within the tick.
                        case StatusConnect.WaitNAKorHS:
                        case StatusConnect.WaitACKofHS:
                        case StatusConnect.RetryHS:
                        case StatusConnect.WaitACK:
                        case StatusConnect.WaitNum:
                        case StatusConnect.WaitFW:
                            // TimeOut reached
                            m_StatusConnect = StatusConnect.Search;
                            CloseConnection();
                            break;
                    }
                }
                Thread.Sleep(MS_WAIT_STATION_RESPONSE);
            }
            // Disposes whatever candidate is still held at shutdown; a connection already handed
            // to a listener was set to null and stays open.
            if (m_tcpPort != null)
            {
                m_tcpPort.Dispose();
                Helpers.Net.TcpClientOpened.Instance.Remove(m_tcpPort.HostEndPoint.ToString());
            }

            m_SearchStationdUDP.Dispose();
        }

      

        /// <summary>
        /// Exceptions from the send are discarded, so a failed send reaches the handshake only as a
        /// timeout on the next tick.
        /// </summary>
        protected override void SendBytes(byte[] _bytes)
        {
            try
            {
                m_tcpPort.SendData(_bytes);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns the whole last buffer when numBytes is below 1 or larger than the buffer,
        /// otherwise a copy of its first numBytes bytes; for example, a 10-byte buffer with
        /// numBytes 4 gives bytes 0 to 3.
        /// </summary>
        protected override byte[] ReadBytes(int numBytes = 0)
        {
            if (numBytes < 1 | numBytes > m_DataIn.Length)
            {
                return (m_DataIn);
            }
            else
            {
                byte[] aux = new byte[numBytes];
                Array.Copy(m_DataIn, aux, aux.Length);
                return (aux);
            }
        }

        private void WinSockIn_DataReceived(byte[] _DataIn)
        {
            // Keeps parsing from overlapping a loop tick that might close or replace the
            // connection.
            lock (m_LockParseDataReceived)
            {
                m_DataIn = _DataIn;
                ParseDataReceived();
            }
        }

        protected override void CloseConnection()
        {
            // Unsubscribes first so no late data reaches the parser, then removes the registry
            // entry so a later batch may try this endpoint again.
            m_tcpPort.DataReceived -= WinSockIn_DataReceived;
            m_tcpPort.Dispose();
            Helpers.Net.TcpClientOpened.Instance.Remove(m_tcpPort.HostEndPoint.ToString());
        }

        protected override void RaiseNewConnection(Station.Protocol commandProtocol, string sStationModel, string SoftwareVersion, string HardwareVersion, bool bootMode)
        {
            CConnectionData Data = new CConnectionData
            {
                Mode = EvsaTix.Station.SearchMode.TCP,
                pWinSock = m_tcpPort,
                PCNumDevice = m_pcNumDevice,
                StationNumDevice = m_stationNumDevice,
                FrameProtocol = m_Conection_FrameProtocol,
                CommandProtocol = commandProtocol,
                StationModel = sStationModel,
                SoftwareVersion = SoftwareVersion,
                HardwareVersion = HardwareVersion,
                BootMode = bootMode
            };
            // The listener takes over the socket. The registry entry is kept, so the search loop
            // skips this endpoint while it stays registered.
            m_tcpPort.DataReceived -= WinSockIn_DataReceived;
            if (NewConnectionEvent != null) { NewConnectionEvent(Data); }
            m_tcpPort = null;
        }
    }
}
