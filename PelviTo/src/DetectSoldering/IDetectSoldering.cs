/*
 * Contract of a soldering detector: maintenance power, selected temperature, status, the captured
 * soldering, and per-sample input through Add.
 */
namespace PelviTo.DetectSoldering
{
    public interface IDetectSoldering
    {
        double MaintenancePower { get; }
        int SelectedTemperature { get; set; }
        SolderingStatus Status { get; }

        SolderingInfo GetSolderingInfo();
        int Add(int valuePower, int valueTemp, bool toolOutsideStand, bool isSolderingContMode, bool isCalibratingContMode);
    }
}
