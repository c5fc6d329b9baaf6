using System;
using System.Collections.Generic;
using LannoTia.ColabStations.FumeExtractorAuto.Application;
using LannoTia.ColabStations.FumeExtractorAuto.Domain;
using LannoTia.Search.Application;
using LannoTia.Search.Domain;
using LannoTia.Shared.SerialPorts.Infrastructure.Repositories;
using LannoTia.Shared.Stations.Infrastructure.Repositories;
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Application.Events;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Station;

namespace LannoTia
{
    /// <summary>
    /// Entry object for the desktop app. It owns the station repository, the fume extractor auto
    /// start/stop logic and the search manager, and turns new connections and disconnections into
    /// station events.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Handles user search of devices
        /// </summary>
        SearchStations _searchManager;
        /// <summary>
        /// Collection of all the stations connected to the computer
        /// </summary>
        private readonly StationRepository _stations;
        /// <summary>
        /// The station FE collaborative
        /// </summary>
        private readonly FEAutoWorking _FEAutoWorking;

        public Program()
        {
            _stations = new StationRepository();
            // The auto start/stop logic gets the same repository instance, so it works on the
            // stations that are added and removed here.
            _FEAutoWorking = new FEAutoWorking(_stations);
        }

        /// <summary>
        /// Auto start/stop is stopped first, then searching, so no new connection is added while
        /// the open links are closed. Each station then goes through the normal disconnection path,
        /// so the app still receives a "disconnection" event for it.
        /// </summary>
        public void Dispose()
        {
            // Stop Scanning USB-ports
            _FEAutoWorking.Dispose();
            // Stop Searching Devices strem process
            StopSearch(SearchMode.ALL);

            // Close all active links
            foreach (string stationUUID in _stations.GetUUIDs())
            {
                OnStationDisconnected(stationUUID);
            }
        }
        /// <summary>
        /// Returns the station with the indicated UUID. Returns null if the station is not connected
        /// </summary>
        /// <param name="stationUUID">UUID de la estación que desea obtener</param>
        public Station GetStation(string stationUUID) => _stations.Contains(stationUUID) ? _stations.Get(stationUUID) : null;

        /// <summary>
        /// Checks if the station with the UUID passed is connected to the computer
        /// </summary>
        /// <param name="stationUUID">UUID de la estación que desea comprobar</param>
        public bool ContainsStation(string stationUUID) => _stations.Contains(stationUUID);

        /// <summary>
        /// Returns a list with the UUIDs of all the stations connected
        /// </summary>
        public IEnumerable<string> GetStationsUUID() => _stations.GetUUIDs();

        /// <summary>
        /// Returns a list with the configurations of all the connected stations
        /// </summary>
        public List<FEAutoWorkingConfiguration> GetFEAutoWorkingConfigurationList() => _FEAutoWorking.GetConfigurations();

        /// <summary>
        /// Add a new FE auto start/stop configuration.<br/>
        /// If the station is alredy connected, the new station will work as configured immediatly.<br/>
        /// If the station alredy has a configuration assigned, the previous one will be overwritten.
        /// </summary>
        /// <param name="configuration">Configuration of a station, processed from the JSON sent by the application</param>
        public void SetFEAutoWorkingConfiguration(FEAutoWorkingConfiguration configuration) => _FEAutoWorking.AddConfiguration(configuration);

        /// <summary>
        /// Deletes an FE auto start/stop configuration
        /// </summary>
        /// <param name="configuration">Configuration of a station, processed from the JSON sent by the application</param>
        public void DeleteFEAutoWorkingConfiguration(FEAutoWorkingConfiguration configuration) => _FEAutoWorking.DeleteConfiguration(configuration);

        /// <summary>
        /// Start search for stations connected
        /// </summary>
        /// <param name="searchBootMode">If <see langword="true"/>, a firmware-updated station will remain in bootloader mode. If <see langword="false"/>, it will reset after updating and resume normal operation</param>
        public void StartSearch(SearchMode searchMode = SearchMode.ALL, bool searchBootMode = false)
        {
            // The search manager is created on first use only. NewConnection is subscribed once
            // here, so calling StartSearch again does not add a second handler.
            if (_searchManager == null)
            {
                _searchManager = new SearchStations();
                _searchManager.NewConnection += OnNewConnection;
            }

            _searchManager.StartSearch(searchMode, searchBootMode);
        }

        /// <summary>
        /// Stop the search of stations by the described mode
        /// </summary>
        public void StopSearch(SearchMode searchMode)
        {
            if (_searchManager != null)
            {
                _searchManager.StopSearch(searchMode);
            }
        }

        /// <summary>
        /// Return if the SearchManager is searching the specified connections or not
        /// </summary>
        public bool IsSearching(SearchMode searchMode) => _searchManager != null && _searchManager.isSearching(searchMode);

        /// <summary>
        /// A new connection ends in one of four ways: rejected, kept as a bootloader station, told
        /// to leave bootloader and dropped, or kept as a working station.
        /// </summary>
        private void OnNewConnection(ConnectionConfiguration connectionData)
        {
            // Creates the station associated with the new connection
            Station newStation = StationFactory.CreateStation(connectionData);

            // Checks if station can be instantiated
            if (newStation == null)
            {
                // We discard the link
                string COM = connectionData.pSerialPort.PortName;
                // The port is disposed and taken off the in-use list before returning, so it is
                // not left listed as in use.
                connectionData.pSerialPort.Dispose();

                // We remove it from the list of serial ports in use
                SerialsPortsOpenedRepository.Instance.Remove(COM);

                // We close the link
                return;
            }

            // Add handlers
            newStation.StationDisconnected += OnStationDisconnected;
            // Handlers are attached before any branch, so a station that is added later reports
            // its disconnection and the end of its firmware update here.
            newStation.UpdateMicroFirmwareFinished += OnUpdateMicroFirmwareFinished;

            // If it's a boot station
            if (newStation.GetStationType() == eStationType.BOOT)
            {
                // Add Station to repository
                _stations.Add(newStation);

                // We notify that a station in bootloader mode has been connected
                StationEvent newStationEvent = new StationEvent()
                {
                    StationId = newStation.UUID
                };
                // Bootloader stations are added without Init and announced as "connectionboot"
                // instead of "connection", so the app can tell the two kinds apart.
                newStationEvent.Events.Add(("connectionboot", true));
                StationMessageMonitor.GetInstance().Send(newStationEvent);
            }
            else
            {
                // We end bootloader mode if we have to
                if (connectionData.BootMode)
                {
                    // A normal station found during a bootloader search is only told to leave
                    // bootloader mode. It is then disposed, and it is never added or announced.
                    newStation.EndBootloader();

                    // Dispose of this station, there's no need for it
                    newStation.Dispose();
                }
                else
                {
                    // We add this station if the ID was retrieved succesfully only
                    if (!string.IsNullOrEmpty(newStation.UUID))
                    {
                        // The repository and every event are keyed by UUID, so only a station with
                        // a non-empty UUID is stored, initialised and announced.
                        _stations.Add(newStation);

                        newStation.Init();

                        StationEvent frameStationEvent = new StationEvent()
                        {
                            StationId = newStation.UUID
                        };
                        frameStationEvent.Events.Add(("connection", true));
                        StationMessageMonitor.GetInstance().Send(frameStationEvent);
                    }
                    else
                    {
                        // A station without a UUID cannot be keyed, so it is disposed silently.
                        newStation.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Unknown UUIDs are ignored. This makes a second call for the same station, for example
        /// after a firmware update has already finished, do nothing.
        /// </summary>
        public void OnStationDisconnected(string stationUUID)
        {
            // We make sure this is a station we have in our list
            if (_stations.Contains(stationUUID))
            {
                // We save this new message into this station event
                StationEvent stationDisconnectionEvent = new StationEvent() { StationId = stationUUID };
                // The event is sent after the station leaves the repository, so the fume extractor
                // auto start/stop counts it as gone, and before it is disposed, so it is sent even
                // if disposing fails.
                stationDisconnectionEvent.Events.Add(("disconnection", true));

                // We remove it from the repository and close its stream
                Station station = _stations.Get(stationUUID);
                // The station is removed before it is disposed. Any re-entry for the same UUID
                // then finds it gone and returns at the Contains check.
                _stations.Remove(stationUUID);

                // We add it to the message monitor, so that it is saved in the database and sent to the application if it's still connected
                StationMessageMonitor.GetInstance().Send(stationDisconnectionEvent);
                station.Dispose();
            }
        }

        /// <summary>
        /// Ends the communication with the station
        /// </summary>
        /// <param name="stationUUID">UUID of the station to end communication</param>
        private void OnUpdateMicroFirmwareFinished(string stationUUID)
        {
            // The end of a firmware update is handled like a disconnection: the event is sent, and
            // the station is removed and disposed.
            OnStationDisconnected(stationUUID);
        }
    }
}
