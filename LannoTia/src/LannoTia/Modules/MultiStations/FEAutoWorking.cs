/*
 * Keeps Fae work-intake ports in step with the working state of the station ports linked to them.
 * Each FEAutoWorkingConfiguration links one station port to one Fae port. The class subscribes to
 * StationMessageMonitor and, when a status or connection message names a station, re-evaluates
 * every Fae port linked to the affected station ports. A Fae port is set ON when at least one
 * linked station port is working, OFF otherwise, and the result is written to the Fae station.
 */
using EvsaTix.General;
using EvsaTix.MultiStations;
using EvsaTix.Station;
using StationsMILEVIA;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LannoTia.Modules.MultiStations
{
    internal class FEAutoWorking : IObserver<string>
    {
        /// <summary>
        /// Disposing this token ends the monitor subscription; both Dispose and Unsubscribe do so.
        /// </summary>
        private readonly IDisposable _unsubscriber;
        private readonly StationsMILEVIA.Stations _stations;
        /// <summary>
        /// A configuration's identity is its StationUUID, StationPort, FaeUUID and FaePort;
        /// AddConfiguration skips any entry that matches on all four.
        /// </summary>
        private readonly List<FEAutoWorkingConfiguration> _configurations = new List<FEAutoWorkingConfiguration>();

        public FEAutoWorking(StationsMILEVIA.Stations stations)
        {
            _stations = stations;
            _unsubscriber = StationMessageMonitor.GetInstance().Subscribe(this);
        }


        public void Dispose()
        {
            Unsubscribe();
        }

        /// <summary>
        /// Returns the live list itself, so changes made by the caller alter what later messages
        /// evaluate.
        /// </summary>
        public List<FEAutoWorkingConfiguration> GetConfigurations()
        {
            return _configurations;
        }

        public void AddConfiguration(FEAutoWorkingConfiguration configuration)
        {
            if (!ContainsConfiguration(configuration))
            {
                _configurations.Add(configuration);
            }
        }

        public void DeleteConfiguration(FEAutoWorkingConfiguration configuration)
        {
            // Removes every entry equal on the four key fields. No Fae port is re-evaluated here,
            // so its current output stays as last set.
            _configurations.RemoveAll(x => x.StationUUID == configuration.StationUUID 
                                        && x.StationPort == configuration.StationPort
                                        && x.FaeUUID == configuration.FaeUUID 
                                        && x.FaePort == configuration.FaePort);
        }

        private bool ContainsConfiguration(FEAutoWorkingConfiguration configuration)
        {
            return _configurations.Where(x => x.StationUUID == configuration.StationUUID
                                           && x.StationPort == configuration.StationPort
                                           && x.FaeUUID == configuration.FaeUUID
                                           && x.FaePort == configuration.FaePort)
                                  .Count() > 0;
        }


        #region OBSERVER
        public virtual void Unsubscribe()
        {
            _unsubscriber.Dispose();
        }

        public virtual void OnCompleted()
        {
        }

        public virtual void OnError(Exception error)
        {
        }

        public virtual void OnNext(string value)
        {
            // Two message shapes are handled. The first has seven segments, such as
            // "station/ABC/port/1/status/stand/x", which re-evaluates port 1 of station ABC. The
            // second has three segments, "station/connection/ABC" or "station/disconnection/ABC".
            // Anything else is ignored.
            string[] arr = value.Split('/');

            if (arr.Length == 7)
            {
                if (arr[0] == "station" && arr[2] == "port" && arr[4] == "status" && (arr[5] == "stand" || arr[5] == "sleep"
                    || arr[5] == "hibernation" || arr[5] == "extractor" || arr[5] == "heater"))
                {
                    string stationUUID = arr[1];
                    // The port segment must be numeric, otherwise int.Parse throws out of OnNext.
                    int stationPort = int.Parse(arr[3]);
                    OnChangedPortStationStatus(stationUUID, stationPort);
                }
            }

            if (arr.Length == 3)
            {
                if (arr[0] == "station")
                {
                    if (arr[1] == "connection" || arr[1] == "disconnection")
                    {
                        string stationUUID = arr[2];

                        // A connection change concerns the whole station, so ports 0 to 3 are each
                        // re-evaluated.
                        for (int stationPort = 0; stationPort < 4; stationPort++)
                        {
                            OnChangedPortStationStatus(stationUUID, stationPort);
                        }
                    }
                }
            }
        }

        private void OnChangedPortStationStatus(string stationUUID, int stationPort)
        {
            // Several configurations may share one station port, each pointing at a different Fae
            // port.
            IEnumerable<FEAutoWorkingConfiguration> configurations = _configurations.Where(x => x.StationUUID == stationUUID
                                                                                             && (int)x.StationPort == stationPort);

            foreach (var configuration in configurations)
            {
                UpdateStatusFE(configuration.FaeUUID, configuration.FaePort);
            }
        }

        private void UpdateStatusFE(string faeUUID, Port faePort)
        {
            // Nothing is written when the Fae station is not in the collection.
            if (_stations.Contains(faeUUID))
            {
                // All station ports linked to this Fae port are checked, not only the one that
                // changed. A single stopped station therefore cannot switch the Fae port off while
                // another linked station still works.
                IEnumerable<FEAutoWorkingConfiguration> configurationsFE = _configurations.Where(x => x.FaeUUID == faeUUID && x.FaePort == faePort);

                OnOff enabled = OnOff.OFF;

                foreach (var configurationFE in configurationsFE)
                {
                    try
                    {
                        // Linked stations missing from the collection, or whose state lookup
                        // throws, count as not working.
                        if (_stations.Contains(configurationFE.StationUUID))
                        {
                            if(IsWorkingPortStation(configurationFE.StationUUID, configurationFE.StationPort))
                            {
                                enabled = OnOff.ON;
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                SetWorkingPortStation(faeUUID, faePort, enabled);
            }
        }

        /// <summary>
        /// For the semiprofessional type, working means a tool ID other than 0, not in hibernation,
        /// extractor OFF, sleep status ACTIVE_STATION and stand status OFF. NOT_ALIAS_240v needs a
        /// tool ID and heater ON. SDE17 needs only heater ON. Any other station type is never
        /// working.
        /// </summary>
        private bool IsWorkingPortStation(string stationUUID, Port stationPort)
        {
            bool enabled = false;
            Station station = _stations.Get(stationUUID);

            switch (station.StationType)
            {
                case eStationType.SOLDERING_STATION_SEMIPROFESSIONAL:

                    if (station.GetPortToolID(stationPort) != 0)
                    {
                        enabled = station.GetPortHibernationStatus(stationPort) == HibernationStatus.NOT_IN_HIBERNATION
                               && station.GetPortExtractorStatus(stationPort) == ExtractorStatus.OFF
                               && station.GetPortSleepStatus(stationPort) == SleepStatus.ACTIVE_STATION
                               && station.GetPortStandStatus(stationPort) == OnOff.OFF;
                    }

                    break;

                case eStationType.NOT_ALIAS_240v:

                    if (station.GetPortToolID(stationPort) != 0)
                    {
                        
                        enabled = station.GetPortHeaterStatus(stationPort) == OnOff.ON;
                    }

                    break;

                case eStationType.SDE17:

                    enabled = station.GetPortHeaterStatus(stationPort) == OnOff.ON;

                    break;
            }
            return enabled;
        }

        private void SetWorkingPortStation(string faeUUID, Port faePort, OnOff enabled)
        {
            try
            {
                Station faeStation = _stations.Get(faeUUID);
                // A Fae station in STATION_PC_LOCK mode is first moved to
                // PC_STATION_PC_LOCK_REMOTE_STATION_UNLOCK before its port is set. Any exception,
                // including one from a missing station, is swallowed.
                if (faeStation.GetControlMode() == ControlModeConnection.STATION_PC_LOCK)
                {
                    faeStation.SetControlMode(ControlModeConnection.PC_STATION_PC_LOCK_REMOTE_STATION_UNLOCK);
                }

                faeStation.SetPortWorkIntakeActivation(faePort, enabled);
            }
            catch (Exception)
            {
            }
        }



        #endregion OBSERVER
    }
}
