/*
 * Detects a soldering from a run of negative signals in a smoothed z-score of temperature.
 * ProcessValue runs on every sample and counts consecutive signals of -1, needing a low deviation
 * only for the first one. TryDetectSoldering, called while Ready, starts a soldering once the
 * count has passed its limit. The soldering stops when temperature is no longer falling or is back
 * near the selected temperature.
 */
using MILEVIALib.TimeSeries;
using System.Collections.Generic;
using System.Linq;

namespace PelviTo.DetectSoldering.Algorithms
{
    internal class ZScoreTemp : Algorithm
    {
        private readonly int NUM_SAMPLES;
        private readonly double ZSCORE_TEMP_STD;
        private readonly int ZSCORE_TEMP_DETECT_COUNTDOWN;

        private readonly SmoothedZScore _zScoreTemp;

        private int _zScoreTempDetectCountdown;

        public ZScoreTemp(double zScoreTempThreshold, double zScoreTempInfluence, int zScoreTempFilter, int zScoreTempLag, double zScoreTempStd, int zScoreTempDetectCountdown)
        {
            NUM_SAMPLES = zScoreTempDetectCountdown;
            ZSCORE_TEMP_STD = zScoreTempStd;
            ZSCORE_TEMP_DETECT_COUNTDOWN = zScoreTempDetectCountdown;

            _data = new FilteredDataQueue(NUM_SAMPLES, zScoreTempFilter);

            _zScoreTemp = new SmoothedZScore();
            _zScoreTemp.SetThreshold(zScoreTempThreshold);
            _zScoreTemp.SetInfluence(zScoreTempInfluence);
            _zScoreTemp.SetLag(zScoreTempLag);
            _zScoreTempDetectCountdown = zScoreTempDetectCountdown;
        }

        protected override void ProcessValue(int valuePower, int valueTemp)
        {
            var diffSignal = _zScoreTemp.Add(valueTemp);

            // Mirrors ZScorePower, but counts signals of -1, so the run follows temperature
            // dropping against its recent level.
            if (_zScoreTempDetectCountdown == ZSCORE_TEMP_DETECT_COUNTDOWN)
            { // Se comprueban 'ZSCORE_TEMP_DETECT_COUNTDOWN' muestras antes del amargue en caso de una lata fría
                if (_zScoreTemp.GetStandardDeviation() < ZSCORE_TEMP_STD && diffSignal == -1)
                {
                    _zScoreTempDetectCountdown--;
                }
            }
            else
            { //Comprueba 'ZSCORE_TEMP_DETECT_COUNTDOWN' muestras antes del amargue en caso de una lata caliente y se resetea si alguna muestra previa no es -1
                if (diffSignal == -1)
                {
                    _zScoreTempDetectCountdown--;
                }
                else
                {
                    _zScoreTempDetectCountdown = ZSCORE_TEMP_DETECT_COUNTDOWN;
                }
            }
        }

        protected override void TryDetectSoldering(int valuePower, int valueTemp)
        {
            // Unlike the power variant, no maintenance power check is made before starting.
            if (_zScoreTempDetectCountdown < 0)
            {
                Status = SolderingStatus.Soldering;

                // NUM_SAMPLES equals the countdown, so index is always 0 and the whole queue
                // becomes the soldering's first samples.
                var index = NUM_SAMPLES - ZSCORE_TEMP_DETECT_COUNTDOWN;
                _data.RemoveRange(0, index);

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
            // Temperature at or above the value two samples earlier, or inside the
            // selected-temperature window, ends the soldering.
            return IsTemperatureStable() || IsReachedSelectedTemp(valueTemp);
        }
    }
}
