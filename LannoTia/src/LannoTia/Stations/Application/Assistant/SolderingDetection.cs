/*
 * Keeps one port's soldering state from a stream of samples. Each Add records power and
 * temperature, keeps the last NUM_SAMPLES_DETECTION_DELAY samples and sets Status from the
 * soldering and calibrating flags. On a change of soldering state it fills the SolderingInfo with
 * where soldering started or ended and the samples it saw. The returned count minus
 * GetSolderingInfo().start gives the length of the current soldering.
 */
using System.Collections.Generic;
using System.Linq;

namespace LannoTia.Stations.Application.Assistant
{
    class SolderingDetection
    {
        #region Constants
        /// <summary>
        /// Length of the sample window, and how far back a soldering's start is placed from the
        /// sample that first reports it.
        /// </summary>
        public const int NUM_SAMPLES_DETECTION_DELAY = 5;
        #endregion

        #region Attributes
        private readonly List<Domain.Assistant.SolderingData> _data;
        private int _processedElements;
        private EvsaTix.src.Station.Assistant.SolderingInfo _solderingInfo;
        #endregion

        #region Gets/Sets
        public int SelectedTemperature { get; set; }
        public Domain.Assistant.SolderingStatus Status { get; internal set; }
        #endregion

        public EvsaTix.src.Station.Assistant.SolderingInfo GetSolderingInfo()
        {
            return _solderingInfo;
        }

        #region Constructors
        public SolderingDetection()
        {
            // -1 marks start and end as not yet set.
            _solderingInfo.start = -1;
            _solderingInfo.end = -1;
            _solderingInfo.power = new List<int>();
            _solderingInfo.temperature = new List<int>();
            _data = new List<Domain.Assistant.SolderingData>();
        }
        #endregion

        #region Public functions
        public int Add(int valuePower, int valueTemp, bool isSolderingContMode, bool isCalibratingContMode)
        {
            _processedElements++;

            _data.Add(new Domain.Assistant.SolderingData
            {
                Power = valuePower,
                Temperature = valueTemp
            });

            if (_data.Count > NUM_SAMPLES_DETECTION_DELAY)
            {
                _data.RemoveAt(0);
            }

            Domain.Assistant.SolderingStatus oldStatus = Status;

            // Calibrating wins when both flags are on; with neither, Status is Ready.
            if (isCalibratingContMode == true)
            {
                Status = Domain.Assistant.SolderingStatus.Calibrating;
            }
            else if (isSolderingContMode == true)
            {
                Status = Domain.Assistant.SolderingStatus.Soldering;
            }
            else
            {
                Status = Domain.Assistant.SolderingStatus.Ready;
            }

            if (Status == Domain.Assistant.SolderingStatus.Soldering && oldStatus != Domain.Assistant.SolderingStatus.Soldering)
            {
                // Backdates the start by the window length and seeds the lists with the window,
                // which already holds this sample: first reported on sample 12, this gives start 7
                // and samples 8 to 12. On sample 3 it gives start -2 and only three samples.
                _solderingInfo.start = _processedElements - NUM_SAMPLES_DETECTION_DELAY;
                _solderingInfo.end = -1;
                _solderingInfo.power.Clear();
                _solderingInfo.power.AddRange(_data.Select(x => (int)x.Power));
                _solderingInfo.temperature.Clear();
                _solderingInfo.temperature.AddRange(_data.Select(x => (int)x.Temperature));
            }
            else if (Status != Domain.Assistant.SolderingStatus.Soldering && oldStatus == Domain.Assistant.SolderingStatus.Soldering)
            {
                // end is the count of the first sample that is no longer soldering.
                _solderingInfo.end = _processedElements;
            }

            // Samples are appended only while soldering continues, so the entry sample isn't added
            // twice.
            if (Status == Domain.Assistant.SolderingStatus.Soldering && oldStatus == Domain.Assistant.SolderingStatus.Soldering)
            {
                _solderingInfo.power.Add(valuePower);
                _solderingInfo.temperature.Add(valueTemp);
            }
            return _processedElements;
        }
        #endregion
    }
}
