using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.Assistant;
using LannoTia.Stations.Domain.Profiles;
using LannoTia.Stations.Domain.TinDispenser;
using System.Collections.Generic;

namespace LannoTia.Stations.Domain.Station
{
    public class StationSettingsData
    {
        #region PUBLIC_ATTRIBUTES
        public string Name = "";
        /// <summary>
        /// Enum fields without an initializer start at the enum's value 0, which need not be _OFF.
        /// </summary>
        public OnOff Beep;
        public OnOff PINEnabled = OnOff._ON;
        public string PIN = "";
        public OnOff HelpText;
        public CTemperature.TemperatureUnit Unit = CTemperature.TemperatureUnit.Celsius;
        /// <summary>
        /// Both limits start at zero until read from the station.
        /// </summary>
        public CTemperature MaxTemp = new CTemperature(0);
        public CTemperature MinTemp = new CTemperature(0);
        public OnOff N2Mode;
        public List<CProfileData> Profiles = new List<CProfileData>();
        public CEthernet Ethernet = new CEthernet();
        public TypeOfGround TypeOfGround;
        public int PowerLimit = 0;
        public OnOff QSTActivate;
        public OnOff QSTStatus;
        public int MaxFlow = 0;
        public int MinFlow = 0;
        public CRobotData Robot = new CRobotData();
        public CLength.LengthUnit LengthUnit;
        public byte SelectedProgram = 0;
        public OnOff ContinuousSuction = OnOff._OFF;
        public short MaxPower = 0;
        public short MinPower = 0;
        public Consignment Profile_Consignment; //Only in PM-QS. Profile-specific setting
        public byte Profile_TCRegulation = 0; //Only in PM-QS. Profile-specific setting
        public short ProfileTeach_Interval; //While teaching, we need to keep track of the time between points.

        public List<ReferenceSolderingData> ReferenceSolderings = new List<ReferenceSolderingData>(); //Only in PF_HA

        public CTemperature MaxExtTemp = new CTemperature(0);
        public CTemperature MinExtTemp = new CTemperature(0);

        /// <summary>
        /// The array holds 35 null slots. Each program object must be created before its fields are
        /// set.
        /// </summary>
        public CProgramDispenserData[] Programs = new CProgramDispenserData[35]; //Only in tindispenser
        /// <summary>
        /// Same length, 35, as Programs.
        /// </summary>
        public byte[] ConcatenateProgramList = new byte[35]; //Only in tindispenser

        public List<CProfileDataPoint_PH> Profile_PH = new List<CProfileDataPoint_PH>(); //Only in PM-PH. List of all values acquired in the profile.
        public List<CProfileDataPoint_PH> ProfileTeach = new List<CProfileDataPoint_PH>(); //Only in PM-PH. List of all values acquired in the profile.
        #endregion
    }
}
