/*
 * Finds stations on the local networks by UDP broadcast. One task sends a search request to every
 * local subnet's broadcast address every 5 s, and another task receives replies on the same socket
 * and records each valid sender. SearchStationsPhysicalEth drains the recorded endpoints through
 * GetDiscoveredStations. Dispose stops both tasks and closes the socket, which also ends the
 * blocking receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MILEVIALib.Extensions;
using MILEVIALib.Net;

namespace LannoTia.Search.Infrastructure
{
    internal class SearchStationsPhysicalEthDiscovery
    {
        private const ushort PORT_STATION_DISCOVERY = 64667;
        private const string MESSAGE_STATION_DISCOVERY_REQUEST = "MILEVIA_STATIONS_SEARCH";
        private const int TIMER_SEARCH_INTERVAL = 5000;
        private const int INDEX_MESSAGE_STATION_DISCOVERY_RESPONSE = 0;
        private const int LENGTH_RESPONSE_MESSAGE = 8;

        private readonly UdpClient _udpClient;
        private List<IPEndPoint> _listStations = new List<IPEndPoint>();

        private bool _isAliveWorkerSendSearchFrame = true;
        private bool _isAliveWorkerProcessDataReceive = true;

        public SearchStationsPhysicalEthDiscovery()
        {
            // The socket is bound to the discovery port itself, so requests and replies share one
            // port, and the constructor throws if the port cannot be bound.
            _udpClient = new UdpClient(PORT_STATION_DISCOVERY);
            _udpClient.EnableBroadcast = true;

            Task.Run((Action)ProcessDataReceive);
            Task.Run((Action)ProcessSendSearchFrame);
        }

        public void Dispose()
        {
            _isAliveWorkerSendSearchFrame = false;
            _isAliveWorkerProcessDataReceive = false;
            _udpClient.Dispose();
        }

        public List<IPEndPoint> GetDiscoveredStations()
        {
            // Swapping in a new list hands the caller everything collected since the previous
            // call; duplicates are filtered only within one such batch.
            List<IPEndPoint> result = _listStations;
            _listStations = new List<IPEndPoint>();
            return result;
        }

        private void ProcessSendSearchFrame()
        {
            while (_isAliveWorkerSendSearchFrame)
            {
                byte[] data = System.Text.Encoding.ASCII.GetBytes(MESSAGE_STATION_DISCOVERY_REQUEST);
                // Broadcast addresses are de-duplicated, so two local addresses on the same subnet
                // produce one request per interval.
                IPAddressHelper.GetLocalIPAddresses().Select(x => x.GetBroadcastAddress(x.GetSubnetMask())).Distinct().ToList().ForEach(x => _udpClient.Send(data, data.Length, new IPEndPoint(x, PORT_STATION_DISCOVERY)));

                System.Threading.Thread.Sleep(TIMER_SEARCH_INTERVAL);
            }
        }

        private void ProcessDataReceive()
        {
            while (_isAliveWorkerProcessDataReceive)
            {
                IPEndPoint _remoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    Byte[] receiveBytes = _udpClient.Receive(ref _remoteIpEndPoint);
                    ParseDataReceived(receiveBytes, _remoteIpEndPoint);
                }
                catch (SocketException se)
                {
                    // After Dispose, a SocketException from the closed socket ends the loop
                    // quietly; while the loop is still alive it is rethrown, which ends the
                    // receive task.
                    if(_isAliveWorkerProcessDataReceive)
                        throw new Exception(se.Message);
                }
                
            }
        }

        private void ParseDataReceived(byte[] data, IPEndPoint remoteEP)
        {
            string _response = System.Text.Encoding.UTF8.GetString(data);
            string[] _responseParse = _response.Split(':');
            // A reply needs at least eight colon-separated fields, the first matching the request
            // text in any letter case. The request itself splits into a single field, so if the
            // socket receives its own broadcast, that message is ignored.
            if ((_responseParse.Length >= LENGTH_RESPONSE_MESSAGE) && (_responseParse[0].ToUpperInvariant() == MESSAGE_STATION_DISCOVERY_REQUEST))
            {

                // IPEndPoint compares by address and port, so repeated replies from one sender
                // within a batch are stored once.
                if (!_listStations.Contains(remoteEP))
                {
                    _listStations.Add(remoteEP);
                }
            }
        }
    }
}
