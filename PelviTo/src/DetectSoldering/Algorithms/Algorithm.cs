/*
 * Base state machine shared by the detection algorithms. Add takes one power and temperature
 * sample, stores it in _data, passes it to the subclass through ProcessValue, then moves Status
 * between Waiting, Ready and Soldering. A sample is considered only after the tool has spent
 * COUNTDOWN_TOOL_OUTSIDE_STAND samples out of the stand with nonzero power. _data must also be
 * full, with power not falling and temperature near SelectedTemperature. Subclasses decide when a
 * soldering starts (TryDetectSoldering) and stops (IsStopSoldering), and fill _solderingInfo.
 */
using System.Collections.Generic;

namespace PelviTo.DetectSoldering.Algorithms
{
    abstract class Algorithm
    {
        protected const int COUNTDOWN_TOOL_OUTSIDE_STAND = 20; // 2 seconds

        internal delegate void IsCalibratedEventHandler();
        protected IsCalibratedEventHandler IsCalibratedEvent;
        internal event IsCalibratedEventHandler IsCalibrated { add { IsCalibratedEvent += value; } remove { IsCalibratedEvent -= value; } }

        protected FilteredDataQueue _data;
        protected int _countdownToWaitToStartProcessData;
        /// <summary>
        /// Sample count at which the last soldering ended, -1 before any; SlopePower uses it to
        /// keep a new start from reaching back into it.
        /// </summary>
        protected int _indexLastSoldering = -1;
        protected bool _dataIsReady;

        protected SolderingInfo _solderingInfo;

        public Algorithm()
        {
            // A start and end of -1 mark that no soldering has been captured yet.
            _solderingInfo.start = -1;
            _solderingInfo.end = -1;
            _solderingInfo.power = new List<int>(); ;
            _solderingInfo.temperature = new List<int>();
        }

        /// <summary>
        /// SolderingInfo is a struct, so callers get their own start and end, but its lists are the
        /// same instances this algorithm keeps clearing and filling.
        /// </summary>
        public SolderingInfo GetSolderingInfo()
        {
            return _solderingInfo;
        }

        public double MaintenancePower { get; set; }
        public virtual double PowerStd { get; set; }
        public int ProcessedElements { get; set; }
        public int SelectedTemperature { get; set; }
        public SolderingStatus Status { get; internal set; }
        public virtual double TempStd { get; set; }

        public void Add(int valuePower, int valueTemp, bool toolOutsideStand)
        {
            ProcessedElements++;
            _data.Add(valuePower, valueTemp);
            ProcessValue(valuePower, valueTemp);

            // A zero power sample re-arms the wait, so the following samples are dropped until the
            // countdown runs out again.
            if (valuePower == 0)
            {
                _countdownToWaitToStartProcessData = COUNTDOWN_TOOL_OUTSIDE_STAND;
            }

            bool solderingDetected = false;
            switch (Status)
            {
                case SolderingStatus.Calibrating:
                case SolderingStatus.Waiting:
                case SolderingStatus.Ready:
                    // Calibrating is kept across samples; Ready falls back to Waiting on each
                    // sample and is set again below only while the data stays ready.
                    Status = Status == SolderingStatus.Calibrating ? SolderingStatus.Calibrating : SolderingStatus.Waiting;
                    if (toolOutsideStand)
                    {
                        // While the countdown runs, the queue is emptied, so readiness is judged
                        // only on samples taken after the tool settled outside the stand.
                        if (_countdownToWaitToStartProcessData > 0)
                        {
                            _countdownToWaitToStartProcessData--;
                            _dataIsReady = false;
                            _data.Clear();
                        }
                        else if (_data.IsFull())
                        {
                            if (_dataIsReady)
                            {
                                Status = SolderingStatus.Ready;
                                TryDetectSoldering(valuePower, valueTemp);
                            }
                            else
                            {
                                // Readiness is decided on one sample and acted on from the next
                                // full sample onwards; it stays true until the countdown clears
                                // it.
                                _dataIsReady = IsPowerStable() && IsReachedSelectedTemp(valueTemp);
                            }
                        }
                    }
                    else
                    {
                        _countdownToWaitToStartProcessData = COUNTDOWN_TOOL_OUTSIDE_STAND;
                    }
                    break;

                case SolderingStatus.Soldering:
                    _solderingInfo.power.Add(valuePower);
                    _solderingInfo.temperature.Add(valueTemp);

                    // Putting the tool back in the stand ends the soldering at once, without
                    // asking the subclass.
                    if (!toolOutsideStand)
                    {
                        solderingDetected = true;
                    }
                    else if (_data.IsFull())
                    {
                        solderingDetected = IsStopSoldering(valuePower, valueTemp);
                    }

                    if (solderingDetected)
                    {
                        // end uses the same sample count as start, so end - start is the soldering
                        // length in samples.
                        _solderingInfo.end = ProcessedElements;
                        _indexLastSoldering = ProcessedElements;
                        Status = SolderingStatus.Waiting;
                    }
                    break;

                default:
                    break;
            }
        }

        protected bool IsUnderMaintenancePower(double power)
        {
            return power <= MaintenancePower;
        }

        protected bool IsOverMaintenancePower(double power)
        {
            // Power counts as over maintenance when it is no more than 15 below it: maintenance 40
            // accepts 25 and up.
            return power >= MaintenancePower - 15;
        }

        /// <summary>
        /// Compares the newest sample with the one two places earlier, so _data must hold at least
        /// three samples.
        /// </summary>
        protected bool IsPowerStable()
        {
            int index = _data.Count;
            return _data[index - 1].Power >= _data[index - 3].Power;
        }

        protected bool IsTemperatureStable()
        {
            int index = _data.Count;
            return _data[index - 1].Temperature >= _data[index - 3].Temperature;
        }

        protected bool IsReachedSelectedTemp(int temp)
        {
            // Both bounds are exclusive: a selected 350 accepts 324 through 484.
            return SelectedTemperature - 27 < temp && temp < SelectedTemperature + 135;
        }

        protected abstract void ProcessValue(int valuePower, int valueTemp);

        protected abstract void TryDetectSoldering(int valuePower, int valueTemp);

        protected abstract bool IsStopSoldering(int valuePower, int valueTemp);
    }
}
