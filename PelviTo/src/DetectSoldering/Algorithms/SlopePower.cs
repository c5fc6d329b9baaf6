/*
 * Detects a soldering from a steep rise in power. Each sample enters both the raw queue _data and
 * a second queue with the configured filter, both SLOPE_POWER_LAG long. When the base reports
 * Ready, the rise across the filtered window is compared with a threshold that grows with the
 * calibrated power deviation. On detection the start is moved back to the low point before the
 * rise. The soldering stops when power falls back towards that low point or to maintenance level.
 */
using MILEVIALib.Extensions;
using MILEVIALib.TimeSeries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelviTo.DetectSoldering.Algorithms
{
    internal class SlopePower : Algorithm
    {
        private readonly int SLOPE_POWER_LAG;
        private readonly float SLOPE_POWER_A;
        private readonly float SLOPE_POWER_B;
        private readonly int SLOPE_POWER_FILTER;
        private readonly float SLOPE_POWER_STOP_THRESHOLD;

        private readonly FilteredDataQueue _filteredData;

        private double _slopePowerX;
        private double _solderingMinPower;
        private double _solderingMaxPower;

        /// <summary>
        /// Stores the squared deviation for the slope threshold, so PowerStd must be set before
        /// detection for the threshold to reflect it.
        /// </summary>
        public override double PowerStd { get { return base.PowerStd; } set { base.PowerStd = value; _slopePowerX = Math.Pow(value, 2.0); } }

        public SlopePower(int slopePowerLag, float slopePower_a, float slopePower_b, int solpePowerFilter, float slopePowerStopThreshold)
        {
            SLOPE_POWER_LAG = slopePowerLag;
            SLOPE_POWER_A = slopePower_a;
            SLOPE_POWER_B = slopePower_b;
            SLOPE_POWER_FILTER = solpePowerFilter;
            SLOPE_POWER_STOP_THRESHOLD = slopePowerStopThreshold;

            _data = new FilteredDataQueue(SLOPE_POWER_LAG, 1);
            _filteredData = new FilteredDataQueue(SLOPE_POWER_LAG, SLOPE_POWER_FILTER);
        }

        protected override void ProcessValue(int valuePower, int valueTemp)
        {
            _filteredData.Add(valuePower, valueTemp);
        }

        protected override void TryDetectSoldering(int valuePower, int valueTemp)
        {
            if (IsDetectedSlopePower())
            {
                Status = SolderingStatus.Soldering;

                // Dropping the first index samples from both queues makes position 0 the chosen
                // start, so start is the current count minus what remains.
                int index = CalculateIndexDetectedSlopePower();
                _data.RemoveRange(0, index);
                _filteredData.RemoveRange(0, index);
                _solderingMinPower = _filteredData[0].Power;
                _solderingMaxPower = valuePower;


                _solderingInfo.start = ProcessedElements - _data.Count;
                _solderingInfo.end = -1;
                _solderingInfo.power.Clear();
                _solderingInfo.power.AddRange(_data.ToList().Select(x => (int)x.Power));
                _solderingInfo.temperature.Clear();
                _solderingInfo.temperature.AddRange(_data.ToList().Select(x => (int)x.Temperature));
            }
        }

        private bool IsDetectedSlopePower()
        {
            bool isDetected = false;
            if (IsOverMaintenancePower(_filteredData[0].Power))
            { // Se comprueba si la pendiente supera los umbrales en los últimos elementos
                // Average rise per sample across the window against A * std² + B: lag 10, first 30
                // and last 80 give 5, which passes with A 0.1, std 3 and B 2 since 0.1 * 9 + 2 =
                // 2.9.
                isDetected = (float)(_filteredData[SLOPE_POWER_LAG - 1].Power - _filteredData[0].Power) / SLOPE_POWER_LAG >= (SLOPE_POWER_A * _slopePowerX) + SLOPE_POWER_B;
            }
            return isDetected;
        }

        private int CalculateIndexDetectedSlopePower()
        {
            // Scans from the middle of the window back towards the oldest filtered sample, keeping
            // the lowest power seen. It stops early once power at i is below the value three
            // places earlier or at maintenance level.
            int indexMinPower = SLOPE_POWER_LAG - 1;
            for (int i = SLOPE_POWER_LAG / 2; i > 0; i--)
            {
                indexMinPower = _filteredData[i].Power < _filteredData[indexMinPower].Power ? i : indexMinPower;
                if (i > 3 && (_filteredData[i].Power < _filteredData[i - 3].Power || IsUnderMaintenancePower(_filteredData[i].Power)))
                {
                    break;
                }
            }
            // Keeps the start after the previous soldering's end: with lag 10 and that end 4
            // samples ago, index is at least 6; with no earlier soldering the bound is negative
            // and has no effect.
            indexMinPower = Math.Max(indexMinPower, (SLOPE_POWER_LAG - (ProcessedElements - _indexLastSoldering)));
            return indexMinPower;
        }

        protected override bool IsStopSoldering(int valuePower, int valueTemp)
        {
            UpdateMaxPowerThreshold(valuePower);
            // Stops when power has dropped to the threshold fraction of the min-to-max span and is
            // not falling, or reaches maintenance level.
            return (IsReachedMinPowerThreshold(valuePower) && IsPowerStable()) || IsUnderMaintenancePower(valuePower);
        }

        private bool IsReachedMinPowerThreshold(double power)
        {
            var diff = _solderingMaxPower - _solderingMinPower;
            // With min 20, max 120 and threshold 0.3, power of 50 or less meets the threshold.
            return power <= _solderingMinPower + (diff * SLOPE_POWER_STOP_THRESHOLD);
        }

        private void UpdateMaxPowerThreshold(double power)
        {
            _solderingMaxPower = power > _solderingMaxPower ? power : _solderingMaxPower;
        }
    }
}
