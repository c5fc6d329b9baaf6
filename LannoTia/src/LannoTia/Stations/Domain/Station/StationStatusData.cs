using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Errors;

namespace LannoTia.Stations.Domain.Station
{
    /// <summary>
    /// What a station reports of its own state: control mode, error, remote mode, continuous mode
    /// and its transformer and MOS temperatures.
    /// </summary>
    public class StationStatusData
    {
        public CContinuousModeStatus ContinuousModeStatus = new CContinuousModeStatus();
        public ControlModeConnection ControlMode;
        public StationError ErrorStation;
        public OnOff RemoteMode;
        public CTemperature TempTRAFO = new CTemperature();
        public CTemperature TempErrorTRAFO = new CTemperature();
        public CTemperature TempErrorMOS = new CTemperature();
    }
}
