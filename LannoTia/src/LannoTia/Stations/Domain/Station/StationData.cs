using LannoTia.Stations.Domain.Peripherals;

using System.Collections.Generic;

namespace LannoTia.Stations.Domain.Station
{
    public class StationData
    {
        #region PUBLIC_ATTRIBUTES
        // Each of these variables is to be updated from the station
        public CStationInfoData Info = new CStationInfoData();
        /// <summary>
        /// Every part starts as a non-null empty object or list, so readers need no null checks
        /// before the first update.
        /// </summary>
        public StationSettingsData Settings = new StationSettingsData();
        public StationStatusData Status = new StationStatusData();

        public List<CPeripheralData> Peripherals = new List<CPeripheralData>();
        #endregion
    }
}
