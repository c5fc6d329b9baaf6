/*
 * Calibration variant that never starts a soldering. Each time the base reaches Ready,
 * TryDetectSoldering adds the sample to running statistics. It then publishes their mean as
 * MaintenancePower and their deviations as PowerStd and TempStd. After 30 such samples it raises
 * IsCalibrated on every further Ready sample, since the countdown stays at zero.
 */
using MILEVIALib.TimeSeries;
using PelviTo.Statistics;

namespace PelviTo.DetectSoldering.Algorithms
{
    internal class CalibrationAlgorithm : Algorithm
    {
        private const int NUM_SAMPLES = 5;

        private readonly SamplesStatistics _powerStatistics;
        private readonly SamplesStatistics _tempStatistics;

        private int _calibrationCountDown = 30; // 3 seconds

        public CalibrationAlgorithm()
        {
            _data = new FilteredDataQueue(NUM_SAMPLES, 1);
            _powerStatistics = new SamplesStatistics();
            _tempStatistics = new SamplesStatistics();
        }

        protected override bool IsStopSoldering(int valuePower, int valueTemp)
        {
            return false;
        }

        protected override void ProcessValue(int valuePower, int valueTemp)
        {
        }

        protected override void TryDetectSoldering(int valuePower, int valueTemp)
        {
            if (_calibrationCountDown > 0)
            {
                // Setting Calibrating here makes the base keep that status on later samples
                // instead of falling back to Waiting.
                Status = SolderingStatus.Calibrating;
                _calibrationCountDown--;
                _powerStatistics.Add(valuePower);
                _tempStatistics.Add(valueTemp);
                MaintenancePower = _powerStatistics.Mean;
                PowerStd = _powerStatistics.Std;
                TempStd = _tempStatistics.Std;
            }
            else if (_calibrationCountDown == 0)
            {
                IsCalibratedEvent?.Invoke();
            }
        }
    }
}
