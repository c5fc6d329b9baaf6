/*
 * Starts and stops a USB searcher and an Ethernet searcher independently by SearchMode, and
 * funnels both their NewConnection events into one event. Each searcher is created on StartSearch
 * and subscribed to OnNewConnection. On StopSearch it is disposed, unsubscribed and cleared, so a
 * null field means that transport is idle. OnNewConnection re-raises each discovery on a
 * thread-pool task, so subscribers never run on a searcher's background loop.
 */
using System;
using System.Threading.Tasks;
using LannoTia.Search.Infrastructure;
using LannoTia.Search.Domain;

namespace LannoTia.Search.Application
{
    internal class SearchStations
    {
        internal delegate void NewConnectionEventHandler(ConnectionConfiguration connectionData);
        internal event NewConnectionEventHandler NewConnection;

        private SearchStationsPhysicalUsb _stationSearcherUSB;
        private SearchStationsPhysicalEth _stationSearcherTCP;

        public void StartSearch(SearchMode searchMode, bool searchBootMode = false)
        {
            if (searchMode == SearchMode.ALL || searchMode == SearchMode.USB)
            {
                if (_stationSearcherUSB == null)
                {
                    // searchBootMode only takes effect when the USB searcher is created; calling
                    // StartSearch again while it runs keeps the earlier mode until
                    // StopSearch(USB).
                    _stationSearcherUSB = new SearchStationsPhysicalUsb(searchBootMode);
                    _stationSearcherUSB.NewConnection += OnNewConnection;
                }
            }

            if (searchMode == SearchMode.ALL || searchMode == SearchMode.ETH)
            {
                if (_stationSearcherTCP == null)
                {
                    // If the Ethernet searcher's constructor throws, for example when its UDP
                    // discovery socket cannot be created, the exception is dropped and the field
                    // stays null, so isSearching(ETH) reports false and a later StartSearch tries
                    // again.
                    try
                    {
                        _stationSearcherTCP = new SearchStationsPhysicalEth();
                        _stationSearcherTCP.NewConnection += OnNewConnection;
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        public void StopSearch(SearchMode searchMode)
        {
            if (searchMode == SearchMode.ALL || searchMode == SearchMode.USB)
            {
                if (_stationSearcherUSB != null)
                {
                    // Dispose only signals the background loop, which finishes its current pass;
                    // unsubscribing here means any connection it reports afterwards is not
                    // forwarded.
                    _stationSearcherUSB.Dispose();
                    _stationSearcherUSB.NewConnection -= OnNewConnection;
                    _stationSearcherUSB = null;
                }
            }

            if (searchMode == SearchMode.ALL || searchMode == SearchMode.ETH)
            {
                if (_stationSearcherTCP != null)
                {
                    _stationSearcherTCP.Dispose();
                    _stationSearcherTCP.NewConnection -= OnNewConnection;
                    _stationSearcherTCP = null;
                }
            }
        }

        public bool isSearching(SearchMode searchMode)
        {
            switch (searchMode)
            {
                case SearchMode.ALL:
                    // ALL is true only when both transports are active; with just one of them
                    // running it returns false.
                    return _stationSearcherUSB != null && _stationSearcherTCP != null;

                case SearchMode.USB:
                    return _stationSearcherUSB != null;
                case SearchMode.ETH:
                    return _stationSearcherTCP != null;
                default:
                    return false;
            }
        }

        private void OnNewConnection(ConnectionConfiguration connectionData)
        {
            // Task.Run detaches subscribers from the searcher's thread and lock; two connections
            // found close together may reach subscribers in either order.
            Task.Run(() => NewConnection?.Invoke(connectionData));
        }
    }
}
