using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.Ports;

namespace LannoTia.Stations.Domain.Thermocouple
{
    /// <summary>
    /// External thermocouple state. The defaults mean no tool attached, not connected, and zero
    /// readings.
    /// </summary>
    public class ExternalTC
    {
        #region PUBLIC_ATTRIBUTES
        public CTemperature TC_Temp = new CTemperature(0);
        public bool IsConnected = false;
        public ToolExternalTCMode Mode = ToolExternalTCMode.NO_TOOL; //Not a real tool that can be attached.
        public TC_Warning TC_Warning = 0; //User-friendly warning about the state of the TC
        public CTemperature SelectedTC_Temp = new CTemperature(0); //To be used as a backup display variable (used by SensingHotTip and KeepTempWithTC)
        #endregion
    }
}
