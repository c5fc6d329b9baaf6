/*
 * Detects a soldering from a run of positive signals in a robust z-score of power. ProcessValue
 * runs on every sample, whatever the status, and counts consecutive signals of 1.
 * TryDetectSoldering, called only while Ready, starts a soldering once that count has passed its
 * limit and the oldest queued power is near maintenance level. Stopping uses the same max-power
 * threshold rule as SlopePower, with STOP_THRESHOLD.
 */
using MILEVIALib.TimeSeries;
using System.Collections.Generic;
using System.Linq;

namespace PelviTo.DetectSoldering.Algorithms
{
    internal class ZScorePower : Algorithm
    {
        private readonly int NUM_SAMPLES;
        private readonly double ZSCORE_POWER_STD;
        private readonly int ZSCORE_POWER_DETECT_COUNTDOWN;

        private readonly double STOP_THRESHOLD;

        private readonly RobustZScore _zScorePower;

        private int _zScorePowerDetectCountdown;

        private double _solderingMinPower;
        private double _solderingMaxPower;

        public ZScorePower(double zScorePowerThreshold, double zScorePowerInfluence, int zScorePowerFilter, int zScorePowerLag, double zScorePowerStd, int zScorePowerDetectCountdown, double stopThreshold)
        {
            // The queue length equals the detect countdown, so the queue holds as many samples as
            // the run of signals that triggers detection.
            NUM_SAMPLES = zScorePowerDetectCountdown;
            ZSCORE_POWER_STD = zScorePowerStd;
            ZSCORE_POWER_DETECT_COUNTDOWN = zScorePowerDetectCountdown;

            STOP_THRESHOLD = stopThreshold;

            _data = new FilteredDataQueue(NUM_SAMPLES, zScorePowerFilter);

            _zScorePower = new RobustZScore();
            _zScorePower.SetThreshold(zScorePowerThreshold);
            _zScorePower.SetInfluence(zScorePowerInfluence);
            _zScorePower.SetLag(zScorePowerLag);
            _zScorePowerDetectCountdown = zScorePowerDetectCountdown;
        }

        protected override void ProcessValue(int valuePower, int valueTemp)
        {
            var diffSignal = _zScorePower.Add(valuePower);

            // The first step of a run needs a quiet baseline, with deviation under
            // ZSCORE_POWER_STD, as well as a signal of 1; later steps need only the signal.
            if (_zScorePowerDetectCountdown == ZSCORE_POWER_DETECT_COUNTDOWN)
            { // Se comprueban 'ZSCORE_POWER_DETECT_COUNTDOWN' muestras antes del amargue en caso de una lata fría
                if (_zScorePower.GetStandardDeviation() < ZSCORE_POWER_STD && diffSignal == 1)
                {
                    _zScorePowerDetectCountdown--;
                }
            }
            else
            { //Comprueba 'ZSCORE_POWER_DETECT_COUNTDOWN' muestras antes del amargue en caso de una lata caliente y se resetea si alguna muestra previa no es 1
                if (diffSignal == 1)
                {
                    _zScorePowerDetectCountdown--;
                }
                else
                {
                    _zScorePowerDetectCountdown = ZSCORE_POWER_DETECT_COUNTDOWN;
                }
            }
        }

        protected override void TryDetectSoldering(int valuePower, int valueTemp)
        {
            // Below zero means countdown + 1 signals in a row: with a countdown of 5, six
            // consecutive signals of 1.
            if (_zScorePowerDetectCountdown < 0 && IsOverMaintenancePower(_data[0].Power))
            {
                Status = SolderingStatus.Soldering;

                // NUM_SAMPLES and ZSCORE_POWER_DETECT_COUNTDOWN come from the same argument, so
                // index is always 0 and the whole queue becomes the start of the soldering.
                int index = NUM_SAMPLES - ZSCORE_POWER_DETECT_COUNTDOWN;
                _data.RemoveRange(0, index);

                // min is the oldest queued power and max starts at the current one;
                // IsStopSoldering raises max as later samples exceed it.
                _solderingMinPower = _data[0].Power;
                _solderingMaxPower = valuePower;

                _solderingInfo.start = ProcessedElements - _data.Count;
                _solderingInfo.end = -1;
                _solderingInfo.power.Clear();
                _solderingInfo.power.AddRange(_data.ToList().Select(x => (int)x.Power));
                _solderingInfo.temperature.Clear();
                _solderingInfo.temperature.AddRange(_data.ToList().Select(x => (int)x.Temperature));
            }
        }

        protected override bool IsStopSoldering(int valuePower, int valueTemp)
        {
            UpdateMaxPowerThreshold(valuePower);
            return (IsReachedMinPowerThreshold(valuePower) && IsPowerStable()) || IsUnderMaintenancePower(valuePower);
        }

        private void UpdateMaxPowerThreshold(int valuePower)
        {
            _solderingMaxPower = valuePower > _solderingMaxPower ? valuePower : _solderingMaxPower;
        }

        private bool IsReachedMinPowerThreshold(int valuePower)
        {
            var diff = _solderingMaxPower - _solderingMinPower;
            // With min 20, max 120 and threshold 0.3, power of 50 or less meets it.
            return valuePower <= _solderingMinPower + (diff * STOP_THRESHOLD);
        }
    }
}
