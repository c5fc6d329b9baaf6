using LannoTia.Stations.Domain.Features;
using LannoTia.Stations.Domain.Ports;

namespace LannoTia.Stations.Domain.Station
{
    public class CStationInfoData
    {
        #region PUBLIC_ATTRIBUTES
        /// <summary>
        /// These defaults hold until the station is read: type UNKNOWN, ModelVersion -1, no supported
        /// tools and three temperature levels.
        /// </summary>
        public eStationType StationType = eStationType.UNKNOWN;
        public string UUID = "";
        public string Protocol = "";
        public string COM = "";
        public string ConnectionType = "";
        public CFeatures Features = new CFeatures();
        public string Model = "";
        public string ModelType = "";
        public int ModelVersion = -1;
        public string Version_Hardware = "";
        public string Version_Software = "";
        public CStationTools.GenericStationTools[] SupportedTools = new CStationTools.GenericStationTools[0];
        public int TempLevelsCount = 3;
        #endregion
    }
}
