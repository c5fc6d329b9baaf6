/*
 * Keeps links between station ports and fume extractor ports, and switches each extractor port's
 * intake on or off to follow its linked station ports. The constructor subscribes to the station
 * message monitor. Each relevant station event re-evaluates ports 0 to 3 of that station and
 * recomputes every extractor port linked to them. An extractor port is switched ON if any linked
 * station port that is present in the repository counts as working, and OFF otherwise. Dispose or
 * Unsubscribe ends the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTia.ColabStations.FumeExtractorAuto.Domain;
using LannoTia.Shared.App.Domain;
using LannoTia.Shared.Stations.Infrastructure.Repositories;
using LannoTia.Stations.Application.Events;
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Domain;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Ports;
using DomainStation = LannoTia.Stations.Domain.Station;

namespace LannoTia.ColabStations.FumeExtractorAuto.Application
{
    internal class FEAutoWorking : IObserver<StationEvent>
    {
        /// <summary>
        /// Links are treated as equal when StationUUID, StationPort, FaeUUID and FaePort all match;
        /// one station port may feed several extractor ports and the reverse.
        /// </summary>
        private readonly List<FEAutoWorkingConfiguration> _configurations;
        private readonly StationRepository _stations;
        private readonly IDisposable _unsubscriber;

        public FEAutoWorking(StationRepository stations)
        {
            _stations = stations;
            _configurations = new List<FEAutoWorkingConfiguration>();
            // Events can reach OnNext as soon as construction ends; the returned token is what
            // Unsubscribe disposes.
            _unsubscriber = StationMessageMonitor.GetInstance().Subscribe(this);
        }

        public void Dispose()
        {
            Unsubscribe();
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made through it skip the duplicate check
        /// and affect the next evaluation.
        /// </summary>
        public List<FEAutoWorkingConfiguration> GetConfigurations()
        {
            return _configurations;
        }

        /// <summary>
        /// An equal link already in the list leaves the list unchanged, so each link is held at
        /// most once.
        /// </summary>
        public void AddConfiguration(FEAutoWorkingConfiguration configuration)
        {
            if (!ContainsConfiguration(configuration))
            {
                _configurations.Add(configuration);
            }
        }

        /// <summary>
        /// Removes every link equal on the four fields; no match does nothing. The extractor intake
        /// is not recomputed here and only changes on a later relevant event.
        /// </summary>
        public void DeleteConfiguration(FEAutoWorkingConfiguration configuration)
        {
            _configurations.RemoveAll(x => x.StationUUID == configuration.StationUUID &&
                                      x.StationPort == configuration.StationPort && x.FaeUUID == configuration.FaeUUID &&
                                      x.FaePort == configuration.FaePort);
        }

        private bool ContainsConfiguration(FEAutoWorkingConfiguration configuration)
        {
            return _configurations.Any(x => x.StationUUID == configuration.StationUUID &&
                                            x.StationPort == configuration.StationPort &&
                                            x.FaeUUID == configuration.FaeUUID && x.FaePort == configuration.FaePort);
        }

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

        public virtual void OnNext(StationEvent stationEvent)
        {
            // Events without a station id are ignored.
            if (string.IsNullOrEmpty(stationEvent.StationId))
            {
                return;
            }

            // One matching event kind triggers a full pass over all four ports, whichever port it
            // concerns; for example, a "sleep" event from station A re-evaluates A's ports 0, 1, 2
            // and 3.
            if (stationEvent.Events.Any(m => m.Item1 == "connection" || m.Item1 == "disconnection" ||
                                             m.Item1 == "stand" || m.Item1 == "sleep" ||
                                             m.Item1 == "hibernation" || m.Item1 == "extractor" ||
                                             m.Item1 == "heater"))
            {
                for (var stationPort = 0; stationPort < 4; stationPort++)
                {
                    OnChangedPortStationStatus(stationEvent.StationId, stationPort);
                }
            }
        }

        /// <summary>
        /// The int port index is compared against StationPort cast to int, so only links on that
        /// numeric port match.
        /// </summary>
        private void OnChangedPortStationStatus(string stationUUID, int stationPort)
        {
            foreach (var configuration in _configurations.Where(x =>
                x.StationUUID == stationUUID && (int) x.StationPort == stationPort))
            {
                UpdateStatusFE(configuration.FaeUUID, configuration.FaePort);
            }
        }

        /// <summary>
        /// Nothing happens if the extractor is not in the repository. The result is an OR over all
        /// links to this extractor port. It starts OFF, and the first working station port sets it
        /// ON and ends the loop. Missing stations are skipped, and a station whose check throws
        /// counts as not working. For example, links from a sleeping A port 0 and an idle-clear B
        /// port 1 with a tool give ON.
        /// </summary>
        private void UpdateStatusFE(string faeUUID, Port faePort)
        {
            if (_stations.Contains(faeUUID))
            {
                var faeConfigurations =
                    _configurations.Where(x => x.FaeUUID == faeUUID && x.FaePort == faePort);
                OnOff workStatus = OnOff._OFF;
                foreach (var configuration in faeConfigurations)
                {
                    try
                    {
                        if (!_stations.Contains(configuration.StationUUID))
                        {
                            continue;
                        }

                        if (IsWorkingPortStation(configuration.StationUUID, configuration.StationPort))
                        {
                            workStatus = OnOff._ON;
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Sent even when OFF, so the intake is switched off once no linked station port is
                // working.
                SetWorkingPortStation(faeUUID, faePort, workStatus);
            }
        }

        private bool IsWorkingPortStation(string stationUUID, Port stationPort)
        {
            var isW = false;
            var station = _stations.Get(stationUUID);

            // Any other station type yields false.
            switch (station.GetStationType())
            {
                case DomainStation.eStationType.SOLD:
                    // Port counts as working only with a nonzero tool id and with hibernation,
                    // extractor and sleep status all zero and stand OFF. A tool id of 0 gives
                    // false whatever the other statuses are.
                    if ((byte) station.GetPortToolID(stationPort) != 0)
                    {
                        isW = (byte) station.GetPortHibernationStatus(stationPort) == 0 &&
                              (byte) station.GetPortExtractorStatus(stationPort) == 0 &&
                              (byte) station.GetPortSleepStatus(stationPort) == 0 &&
                              station.GetPortStandStatus(stationPort) == OnOff._OFF;
                    }

                    break;
                case DomainStation.eStationType.HA:
                    // Needs a nonzero tool id and the heater ON.
                    if ((byte) station.GetPortToolID(stationPort) != 0)
                    {
                        isW = station.GetPortHeaterStatus(stationPort) == OnOff._ON;
                    }

                    break;
                case DomainStation.eStationType.PH:
                    // Here only the heater status counts; no tool id check.
                    isW = station.GetPortHeaterStatus(stationPort) == OnOff._ON;
                    break;
            }


            return isW;
        }

        private void SetWorkingPortStation(string faeUUID, Port faePort, OnOff enabled)
        {
            // Failures while reaching the extractor are swallowed so event handling goes on for
            // the other configurations.
            try
            {
                var station = _stations.Get(faeUUID);
                // An extractor in MONITOR mode is put into CONTROL before the intake is set. Any
                // other mode is left as it is.
                if (station.GetControlMode() == DomainStation.ControlModeConnection.MONITOR)
                {
                    station.SetControlMode(DomainStation.ControlModeConnection.CONTROL);
                }

                station.SetPortWorkIntakeActivation(faePort, enabled);
            }
            catch (Exception)
            {
            }
        }
    }
}
