/*
 * Discovers stations by UDP broadcast on one port that is used for both sending and receiving. One
 * background task broadcasts a fixed ASCII request every 5 seconds to the broadcast address of
 * each local subnet, and another receives replies and records the sender of each valid one.
 * Callers drain the collected endpoints through GetDiscoveredStations, and Dispose stops both
 * loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MILEVIALib.Net;

namespace LannoTia.Modules.SearchMILEVIA
{
    internal class CSearchStationsUDP
    {
        public CSearchStationsUDP()
        {
            // Because the client binds to the discovery port itself, its own broadcasts also
            // arrive here and must fail the reply check.
            _udpClient = new UdpClient(PORT_STATION_DISCOVERY);
            _udpClient.EnableBroadcast = true;

            Task.Run(ProcessDataReceive);
            Task.Run(ProcessSendSearchFrame);
        }

        public void Dispose()
        {
            // Disposing the client unblocks a pending Receive with a SocketException, which the
            // receive loop then ignores because its flag is already cleared.
            _isAliveWorkerSendSearchFrame = false;
            _isAliveWorkerProcessDataReceive = false;
            _udpClient.Dispose();
        }

        public List<IPEndPoint> GetDiscoveredStations()
        {
            // Swaps in an empty list, so each call returns only the stations found since the
            // previous call, and a station that keeps replying shows up again in later batches.
            List<IPEndPoint> rta = _listStations;
            _listStations = new List<IPEndPoint>();
            return rta;
        }


        private void ProcessSendSearchFrame()
        {

            while (_isAliveWorkerSendSearchFrame)
            {
                byte[] data = Encoding.ASCII.GetBytes(MESSAGE_STATION_DISCOVERY_REQUEST);

                // Distinct stops a second send when two local addresses share a subnet broadcast
                // address.
                MILEVIALib.Net.IPAddressHelper.GetLocalIPAddresses()
                    .Select(x => x.GetBroadcastAddress(x.GetSubnetMask())).Distinct().ToList()
                    .ForEach(x => { _udpClient.Send(data, data.Length, new IPEndPoint(x, PORT_STATION_DISCOVERY)); });
                Thread.Sleep(TIMER_SEARCH_INTERVAL);
            }
        }

        private void ProcessDataReceive()
        {
            while (_isAliveWorkerProcessDataReceive)
            {
                IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    byte[] packetReceived = _udpClient.Receive(ref remoteEP);
                    ParseDataReceived(packetReceived, remoteEP);
                }
                catch (SocketException ex)
                {
                    if (_isAliveWorkerProcessDataReceive)
                    {
                        // A socket error while the loop is still running ends the receive task
                        // with an exception.
                        throw new Exception(ex.Message);
                    }
                }
            }
        }

        #region "Members"

        private const ushort PORT_STATION_DISCOVERY = 64667;
        private const string MESSAGE_STATION_DISCOVERY_REQUEST = "MILEVIA_STATIONS_SEARCH";
        private readonly UdpClient _udpClient;
        private List<IPEndPoint> _listStations = new List<IPEndPoint>();
        private bool _isAliveWorkerSendSearchFrame = true;
        private bool _isAliveWorkerProcessDataReceive = true;
        private const int TIMER_SEARCH_INTERVAL = 5000;
        private const int INDEX_MESSAGE_STATION_DISCOVERY_RESPONSE = 0;
        private const int LENGTH_RESPONSE_MESSAGE = 8;
        
        #endregion

        #region "Methods"

        private void ParseDataReceived(byte[] data, IPEndPoint remoteEP)
        {
            string[] res = UTF8Encoding.UTF8.GetString(data).Split(':');

            // A reply needs at least 8 colon-separated fields with the first field, upper-cased,
            // equal to the request text. The request itself contains no colon, so it splits into
            // one field and is rejected when the broadcast loops back. The Contains check drops
            // repeat replies within a batch.
            if (res.Length >= LENGTH_RESPONSE_MESSAGE
                && res[INDEX_MESSAGE_STATION_DISCOVERY_RESPONSE].ToUpperInvariant() == MESSAGE_STATION_DISCOVERY_REQUEST
                && !_listStations.Contains(remoteEP))
            {
                _listStations.Add(remoteEP);
            }
        }

        #endregion
    }
}
