/*
 * Tracks the soldering state of one port, taking it from the station's continuous-mode flags
 * rather than working it out from the signal. Each Add feeds the sample to a short filtered queue
 * and sets Status, with calibrating taking priority over soldering. When soldering starts, the
 * capture is seeded with the queued samples; while it lasts, each sample is appended; when it
 * ends, the end index is stored. Power samples taken while calibrating feed the mean returned as
 * MaintenancePower.
 */
using System.Linq;
using PelviTo.DetectSoldering;
using PelviTo.Statistics;

namespace LannoTia.Modules.StationsMILEVIA.Assistant
{
    internal class NativeDetectSoldering : IDetectSoldering
    {
        /// <summary>
        /// Number of samples back from the detected start that the capture begins; the filtered
        /// queue is built with the same value.
        /// </summary>
        public const int NUM_SAMPLES_DETECTION_DELAY = 5;
        private int _processedElements;
        /// <summary>
        /// Start and end are sample counts from _processedElements, and power and temperature hold
        /// the captured curve.
        /// </summary>
        private SolderingInfo _solderingInfo;

        private readonly FilteredDataQueue _data;
        private readonly SamplesStatistics _powerStatistics;

        public double MaintenancePower
        {
            get { return _powerStatistics.Mean; }
        }

        public int SelectedTemperature { get; set; }
        public SolderingStatus Status { get; internal set; }

        public SolderingInfo GetSolderingInfo()
        {
            return _solderingInfo;
        }

        public NativeDetectSoldering()
        {
            // A value of -1 means no soldering has been captured yet.
            _solderingInfo.start = -1;
            _solderingInfo.end = -1;
            _solderingInfo.power = new System.Collections.Generic.List<int>();
            _solderingInfo.temperature = new System.Collections.Generic.List<int>();
            _data = new FilteredDataQueue(NUM_SAMPLES_DETECTION_DELAY, 1);
            _powerStatistics = new SamplesStatistics();
        }

        public int Add(int valuePower, int valueTemp, bool toolOutsideStand, bool isSolderingContMode, bool isCalibratingContMode)
        {
            _processedElements++;
            _data.Add(valuePower, valueTemp);
            // Status is read before it is overwritten, so the branches below can see each
            // transition.
            SolderingStatus _previousStatus = Status;

            if (isCalibratingContMode)
            {
                Status = SolderingStatus.CALIBRATING;
                _powerStatistics.Add(valuePower); 
            }
            else if (isSolderingContMode)
            {
                Status = SolderingStatus.SOLDERING;
            }
            else
            {
                Status = SolderingStatus.MAINTENANCE;
            }

            if ((Status == SolderingStatus.SOLDERING) && (_previousStatus != SolderingStatus.SOLDERING))//solder start
            {
                // The start goes back NUM_SAMPLES_DETECTION_DELAY samples. For example, a
                // soldering flag first seen on sample 20 gives a start of 15, which lines up with
                // the queued samples copied below.
                _solderingInfo.start = _processedElements - NUM_SAMPLES_DETECTION_DELAY;
                _solderingInfo.end = -1;
                
                _solderingInfo.power.Clear();
                _solderingInfo.power.AddRange(_data.ToList().Select(x => (int)x.Power));
                
                _solderingInfo.temperature.Clear();
                _solderingInfo.temperature.AddRange(_data.ToList().Select(x => (int)x.Temperature));
            }
            else if ((Status != SolderingStatus.SOLDERING) && (_previousStatus == SolderingStatus.SOLDERING)) //solder end
            {
                // The capture stays as it is until the next start clears it, so GetSolderingInfo
                // still returns the last soldering.
                _solderingInfo.end = _processedElements;
            }
            else if (Status == SolderingStatus.SOLDERING) //solder ongoing
            {
                _solderingInfo.power.Add(valuePower);
                _solderingInfo.temperature.Add(valueTemp);
            }
            // The caller subtracts the start from this running count to get the samples elapsed.
            return _processedElements;
        }
    }
}
