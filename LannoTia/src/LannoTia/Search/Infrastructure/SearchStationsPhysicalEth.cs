/*
 * Connects over TCP to each station endpoint that the UDP discovery reports and runs the inherited
 * handshake state machine on it, one endpoint at a time. A background loop started by the
 * constructor alternates between pulling the discovered list and trying its first entry, sleeping
 * 3 s between passes. Received bytes go through WinSockIn_DataReceived to ParseDataReceived under
 * the same _lock as the loop, so changes from data and from timeouts never interleave.
 * RaiseNewConnection hands the open client to the subscriber, and a client still in a handshake
 * state on the next pass is closed. Dispose only stops the loop, which then releases the client
 * and the discovery.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LannoTia.Shared.TcpClients.Domain;
using LannoTia.Shared.TcpClients.Infrastructure.Repositories;
using LannoTia.Stations.Application.Stations;
using LannoTia.Search.Domain;
using System.Net;

namespace LannoTia.Search.Infrastructure
{
    internal class SearchStationsPhysicalEth : SearchStationsPhysical
    {
        /// <summary>
        /// Serves both as the pause between loop passes and, in effect, as the time a connected
        /// endpoint gets to finish its handshake before the next pass closes it.
        /// </summary>
        private const int MS_WAIT_STATION_RESPONSE = 3000; 

        internal delegate void NewConnectionEventHandler(ConnectionConfiguration connectionData);
        internal event NewConnectionEventHandler NewConnection;

        internal delegate void NoConnectionOnPortEventHandler(string Port);
        internal event NoConnectionOnPortEventHandler NoConnectionOnPort;

        private SearchStationsPhysicalEthDiscovery _searchStationdUDP;

        /// <summary>
        /// Cleared by Dispose; the loop checks it once per pass, so shutdown can lag by up to one 3
        /// s sleep.
        /// </summary>
        private bool _threadSearchStationsAlive = true;

        /// <summary>
        /// Work queue for the Search state: entries are consumed from index 0, one per pass, and
        /// the whole list is replaced on WaitSearch.
        /// </summary>
        private List<IPEndPoint> _portsList = new List<IPEndPoint>();
        /// <summary>
        /// Client of the endpoint currently under test, shared by the loop, the send and read
        /// overrides and the data handler.
        /// </summary>
        private MILEVIATcpClient _tcpPort = null;
        private byte[] _dataIn;

        #region Locked
        protected object _lock = new object();
        #endregion

        public SearchStationsPhysicalEth()
        {
            Initialize();
        }

        private void Initialize()
        {
            //Buscamos todas las esaciones físicas en todos los puertos enumerados del equipo
            _searchStationdUDP = new SearchStationsPhysicalEthDiscovery();
            Task.Run(() => SearchProcess());
        }

        public void Dispose()
        {
            _threadSearchStationsAlive = false;
        }

        private void SearchProcess()
        {
            while (_threadSearchStationsAlive)
            {
                lock (_lock)
                {
                    switch (_statusConnect)
                    {
                        case StatusConnect.WaitSearch:
                            // GetDiscoveredStations returns the replies collected since its
                            // previous call and starts a fresh list, so each batch is tried once;
                            // an endpoint that keeps answering shows up again in later batches.
                            _portsList = _searchStationdUDP.GetDiscoveredStations();

                            _statusConnect = StatusConnect.Search;

                            break;
                        case StatusConnect.Search:
                            // With nothing queued, the next pass, 3 s later, fetches a new batch.
                            if (_portsList.Count == 0)
                            {
                                _statusConnect = StatusConnect.WaitSearch;
                                break;
                            }

                            //Comprobamos que el puerto no esté abierto ya por nosotros
                            if (!TcpClientsOpenedRepository.Instance.Contains(_portsList[0].ToString()))
                            {
                                _tcpPort = new MILEVIATcpClient(_portsList[0]);
                                _tcpPort.DataReceived += WinSockIn_DataReceived;
                                if (_tcpPort.Connect())
                                {
                                    // Registering the endpoint makes later batches skip it while
                                    // this client is open; CloseConnection removes the entry
                                    // again.
                                    TcpClientsOpenedRepository.Instance.Add(_tcpPort.HostEndPoint.ToString(), _tcpPort.HostEndPoint);

                                    //Si se ha podido abrir el puerto...
                                    _statusConnect = StatusConnect.WaitNAKorHS;
                                    // Frame buffers and protocol are reset before any reply
                                    // arrives, so parsing for this endpoint starts from a clean
                                    // state.
                                    _frameDataIn01.Reset();
                                    _frameDataOut01.Reset();
                                    _frameDataIn02.Reset();
                                    _frameDataOut02.Reset();

                                    _conection_FrameProtocol = Station.Protocol.Protocol_undefined;
                                }
                                else
                                {
                                    _statusConnect = StatusConnect.Search;
                                    // CloseConnection also removes the endpoint from the
                                    // repository, where on a failed connect it was never added.
                                    CloseConnection();
                                }

                            }
                            // The endpoint is dropped whether or not it connected, so it is not
                            // tried again until discovery reports it again.
                            _portsList.RemoveAt(0);
                            break;
                        // Still being in any handshake state one pass later means the station did
                        // not finish within about 3 s, so the client is closed and the next pass
                        // moves on to the next queued endpoint.
                        case StatusConnect.WaitNAKorHS:
                        case StatusConnect.WaitACKofHS:
                        case StatusConnect.RetryHS:
                        case StatusConnect.WaitACK:
                        case StatusConnect.WaitNum:
                        case StatusConnect.WaitFW:
                            _statusConnect = StatusConnect.Search;
                            CloseConnection();
                            break;


                    }
                }

                System.Threading.Thread.Sleep(MS_WAIT_STATION_RESPONSE);
            }

            // A client still held at shutdown, one that was never handed off, is disposed and
            // unregistered.
            if (_tcpPort != null)
            {
                _tcpPort.Dispose();
                TcpClientsOpenedRepository.Instance.Remove(_tcpPort.HostEndPoint.ToString());
            }

            // Disposing the discovery stops its send and receive tasks and closes its UDP socket.
            _searchStationdUDP.Dispose();
        }

        /// <summary>
        /// Write failures are swallowed; the state stays unchanged, and the timeout path on the
        /// next pass closes the client.
        /// </summary>
        protected override void SendBytes(byte[] _bytes)
        {
            try
            {
                _tcpPort.SendData(_bytes);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A numBytes below 1 or larger than the last received chunk returns the chunk array
        /// itself; otherwise a copy of its first numBytes. With 10 bytes received, ReadBytes(4)
        /// gives bytes 0 to 3 and ReadBytes(20) the whole 10-byte array.
        /// </summary>
        protected override byte[] ReadBytes(int numBytes = 0)
        {
            byte[] _bytes;
            if ((numBytes < 1) || (numBytes > _dataIn.Length))
            {
                _bytes = _dataIn;
            }
            else
            {
                _bytes = new byte[numBytes];
                Array.Copy(_dataIn, _bytes, _bytes.Length);
            }
            return _bytes;
        }

        private void WinSockIn_DataReceived(byte[] DataIn)
        {
            // Each call replaces _dataIn, so ReadBytes only sees the latest chunk; taking _lock
            // keeps parsing from running in the middle of a loop pass.
            lock (_lock)
            {
                _dataIn = DataIn;
                ParseDataReceived();
            }
        }

        protected override void CloseConnection()
        {
            // Unsubscribing first stops late data for this client from reaching the parser after
            // it is disposed.
            _tcpPort.DataReceived -= WinSockIn_DataReceived;
            _tcpPort.Dispose();
            TcpClientsOpenedRepository.Instance.Remove(_tcpPort.HostEndPoint.ToString());
        }

        protected override void RaiseNewConnection(Station.Protocol commandProtocol, string sStationModel, string SoftwareVersion, string HardwareVersion, bool bootMode)
        {

            ConnectionConfiguration _conectionConfiguration = new ConnectionConfiguration()
            {
                Mode = SearchMode.ETH,
                pWinSock = _tcpPort,
                PCNumDevice = _pcNumDevice,
                StationNumDevice = _stationNumDevice,
                FrameProtocol = _conection_FrameProtocol,
                CommandProtocol = commandProtocol,
                StationModel = sStationModel,
                SoftwareVersion = SoftwareVersion,
                HardwareVersion = HardwareVersion,
                BootMode = bootMode,
            };

            // Detaching the handler stops this searcher's parser from consuming the station's
            // later traffic.
            _tcpPort.DataReceived -= WinSockIn_DataReceived;
            // The client now belongs to the station: the end of the search must not dispose it.
            _tcpPort = null;

            // Raised synchronously on the caller's thread; SearchStations then moves it onto a
            // task.
            NewConnection?.Invoke(_conectionConfiguration);
        }

    }
}
