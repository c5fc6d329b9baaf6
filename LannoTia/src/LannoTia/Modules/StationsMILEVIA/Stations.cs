/*
 * Keeps the known stations in a dictionary keyed by UUID. Add throws on a duplicate UUID and Get
 * throws on an unknown one, so Contains lets a caller check first.
 */
using StationsMILEVIA;
using System.Collections.Generic;

namespace LannoTia.Modules.StationsMILEVIA
{
    internal class Stations
    {
        //Private Members
        private readonly Dictionary<string, Station> _stationList = new Dictionary<string, Station>();

        #region Dictionary Description
        //Key   = uuid
        //Value = Station
        #endregion

        #region Manager of Dictionary _stationList
        public void Add(Station station)
        {
            _stationList.Add(station.UUID, station);
        }

        public Station Get(string stationUUID)
        {
            return _stationList[stationUUID];
        }

        public bool Contains(string stationUUID)
        {
            return _stationList.ContainsKey(stationUUID);
        }

        public IEnumerable<string> GetUUIDs()
        {
            // Returns a copy of the keys, so stations can be removed while the caller loops over
            // the result.
            return new List<string>(_stationList.Keys);
        }

        public void Remove(string stationUUID)
        {
            _stationList.Remove(stationUUID);
        }
        #endregion
    }
}
