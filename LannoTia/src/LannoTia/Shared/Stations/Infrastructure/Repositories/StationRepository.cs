/*
 * Holds stations in memory by UUID, one entry per station; it is not a singleton, so each instance
 * keeps its own set.
 */
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Domain.Ports;
using System.Collections.Generic;

namespace LannoTia.Shared.Stations.Infrastructure.Repositories
{
    class StationRepository
    {
        /// Key...: Station UUID.
        /// Value.: Station Abstract Class Connection.
        private readonly Dictionary<string, Station> _stations;

        #region Constructors
        public StationRepository()
        {
            _stations = new Dictionary<string, Station>();
        }
        #endregion

        #region Public functions
        public void Add(Station station)
        {
            _stations.Add(station.UUID, station);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown UUID; check Contains first.
        /// </summary>
        public Station Get(string stationUUID)
        {
            return _stations[stationUUID];
        }

        public bool Contains(string stationUUID)
        {
            return _stations.ContainsKey(stationUUID);
        }

        /// <summary>
        /// Returns a copy of the keys, so a caller may remove stations while iterating it.
        /// </summary>
        public IEnumerable<string> GetUUIDs()
        {
            return new List<string>(_stations.Keys);
        }

        public void Remove(string stationUUID)
        {
            _stations.Remove(stationUUID);
        }
        #endregion
    }
}
