/*
 * Tracks soldering and calibration on each port of one station. A long-running loop drains the
 * station's continuous-mode queue every 100 ms and feeds each port's sample to that port's
 * SolderingDetection. It writes the result back with SetSolderingAssistantData and turns status
 * changes into StationEvents sent through StationMessageMonitor. When a port stops soldering it
 * also asks the station for the soldering result. As an observer of the same monitor it takes in
 * selected-temperature changes. Dispose unsubscribes and stops the loop.
 */
using LannoTia.Stations.Application.ContinuousMode;
using LannoTia.Stations.Application.Events;
using LannoTia.Stations.Application.Frames.Send;
using LannoTia.Stations.Domain.Assistant;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LannoTia.Stations.Application.Assistant
{
    class SolderingAssistant : IObserver<StationEvent>
    {
        private const int MILLISECONDS_TICK_SOLDERING_ANALYSIS = 100;

        #region Attributes
        private readonly string _uuid;
        private readonly uint _queueID;
        private readonly ContinuousModeQueues _continuousModeQueueList;
        private readonly PortData[] _portData;
        private readonly SendFrame _sendFrame;
        private readonly SolderingDetection[] _detectSoldering;
        private readonly IDisposable _unsubscriber;
        private bool _isAliveWorkerSolderingAnalysis = true;
        #endregion

        #region Constructors
        public SolderingAssistant(string UUID, uint queueID,
                                ContinuousModeQueues continuousModeQueueList,
                                PortData[] portData,
                                SendFrame sendFrame)
        {
            _uuid = UUID;
            _queueID = queueID;
            _continuousModeQueueList = continuousModeQueueList;
            _portData = portData;
            _sendFrame = sendFrame;

            // One detector per port, indexed by the port number carried in each sample and event.
            _detectSoldering = new SolderingDetection[_portData.Length];
            for (int i = 0; i < _portData.Length; i++)
            {
                _detectSoldering[i] = new SolderingDetection();
            }
            // The returned handle is what Unsubscribe disposes.
            _unsubscriber = StationMessageMonitor.GetInstance().Subscribe(this);

            // The analysis loop runs on a thread of its own (not a pool thread, which it would hold
            // for the station's lifetime) until Dispose clears the flag.
            Task.Factory.StartNew(Do_SolderingAnalysis, TaskCreationOptions.LongRunning);
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Unsubscribes first so no more events arrive, then clears the flag; the loop ends when it
        /// next checks the flag, after its current pass and sleep.
        /// </summary>
        public void Dispose()
        {
            Unsubscribe();
            _isAliveWorkerSolderingAnalysis = false;
        }
        #endregion

        #region Private functions
        private void Do_SolderingAnalysis()
        {
            while (_isAliveWorkerSolderingAnalysis)
            {
                try
                {
                    // The count is read once per tick, so records queued during this pass wait for
                    // the next one; each GetData result lists samples by port.
                    int _dataCount = _continuousModeQueueList.DataCount(_queueID);

                    for (int i = 0; i < _dataCount; i++)
                    {
                        foreach (ContinuousModePortData_SOLD data_SOLD in _continuousModeQueueList.GetData(_queueID).data)
                        {
                            // Samples without a temperature are skipped and don't advance the
                            // detector's sample count.
                            if (data_SOLD.temperature != null)
                            {
                                SolderingDetection solderingDetection = _detectSoldering[(int)data_SOLD.port];

                                // Comparing the status before and after Add gives the transitions.
                                // wasSoldering and isSoldering track soldering.
                                bool wasSoldering = solderingDetection.Status == SolderingStatus.Soldering;
                                // Waiting counts as calibrating, so a move between Calibrating and
                                // Waiting raises no calibrating event.
                                bool wasCalibrating = solderingDetection.Status == SolderingStatus.Calibrating ||
                                                      solderingDetection.Status == SolderingStatus.Waiting;

                                int sampleCount = solderingDetection.Add(data_SOLD.power, data_SOLD.temperature.UTI,
                                                   data_SOLD.soldering == Shared.App.Domain.OnOff._ON,
                                                   data_SOLD.calibrating == Shared.App.Domain.OnOff._ON);

                                bool isSoldering = solderingDetection.Status == SolderingStatus.Soldering;
                                bool isCalibrating = solderingDetection.Status == SolderingStatus.Calibrating ||
                                                     solderingDetection.Status == SolderingStatus.Waiting;

                                // Samples counted since soldering began: a sample count of 40 with
                                // start 32 gives 8. Before any soldering, start is -1, so the
                                // value is sampleCount + 1.
                                int tenthsOfSecondSoldering = sampleCount - solderingDetection.GetSolderingInfo().start;

                                // Written for every sample, not only on changes, so the queue
                                // holds the latest state for this port.
                                _continuousModeQueueList.SetSolderingAssistantData(isSoldering, isCalibrating, tenthsOfSecondSoldering, data_SOLD.port);


                                StationEvent stationEvent = new StationEvent
                                {
                                    StationId = _uuid,
                                    StationPort = (int)data_SOLD.port
                                };

                                if (wasSoldering == true && isSoldering == false)
                                {
                                    // Requested at realtime priority once soldering has ended on
                                    // this port.
                                    _sendFrame.ReadSolderingResult(data_SOLD.port, StationFrame.Priority.Realtime);
                                }

                                // Raise event
                                if (!wasSoldering & isSoldering)
                                {
                                    // At onset the elapsed count equals
                                    // NUM_SAMPLES_DETECTION_DELAY, because the detector places
                                    // start that many samples back.
                                    stationEvent.Events.Add(new ValueTuple<string, object>("soldering", true));
                                    stationEvent.Events.Add(new ValueTuple<string, object>("tenths_of_second_soldering", tenthsOfSecondSoldering));
                                }
                                if (wasCalibrating & !isCalibrating)
                                {
                                    stationEvent.Events.Add(new ValueTuple<string, object>("calibrating", false));
                                }
                                if (!wasCalibrating & isCalibrating)
                                {
                                    stationEvent.Events.Add(new ValueTuple<string, object>("calibrating", true));
                                }

                                // Send event to all subscribers
                                if (stationEvent.Events.Count > 0)
                                {
                                    // Sent only when at least one transition happened; the id and
                                    // port let subscribers tell ports apart.
                                    StationMessageMonitor.GetInstance().Send(stationEvent);
                                }
                            }
                        }
                    }

                }
                catch (Exception)
                {
                }
                finally
                {
                    // In finally so the loop keeps its 100 ms pace after an exception; exceptions
                    // are swallowed and the next tick carries on.
                    Thread.Sleep(MILLISECONDS_TICK_SOLDERING_ANALYSIS);
                }
            }
        }

        public virtual void Unsubscribe()
        {
            _unsubscriber.Dispose();
        }

        public virtual void OnCompleted()
        {
        }

        public virtual void OnError(Exception error)
        {
        }
        #endregion

        /// <summary>
        /// Receives every StationEvent from the monitor, including those this class sends; only a
        /// non-empty StationId and a port within this station's port count are required.
        /// </summary>
        public virtual void OnNext(StationEvent stationEvent)
        {
            try
            {
                // Check have a valid stationEvent and environment
                if (string.IsNullOrEmpty(stationEvent.StationId))
                {
                    return;
                }
                if (_portData.Length <= stationEvent.StationPort)
                {
                    return;
                }

                if(stationEvent.Events.Any(m => m.Item1 == "selected_temp"))
                {
                    // A value that Convert.ToInt32 can't convert throws, and the catch below drops
                    // the event.
                    int selectedTemp = Convert.ToInt32(stationEvent.Events.First(m => m.Item1 == "selected_temp").Item2);

                    _detectSoldering[stationEvent.StationPort].SelectedTemperature = selectedTemp;
                }

                // When the event names a level and its tool is the one connected to that port, the
                // temperature comes from tool settings: the active level's temperature when levels
                // are on, otherwise the tool's selected temperature.
                if (stationEvent.StationLevel > -1 && (byte)_portData[stationEvent.StationPort].ToolStatus.ConnectedTool == stationEvent.StationTool)
                {
                    int iTool = SearchToolArray(stationEvent.StationTool);
                    var tempLevel = _portData[stationEvent.StationPort].ToolSettings[iTool].Levels; ;
                    int selectedTemp = tempLevel.LevelsOnOff == Shared.App.Domain.OnOff._ON
                                        ? tempLevel.LevelsTemp[(int)tempLevel.LevelsTempSelect].UTI
                                        : _portData[stationEvent.StationPort].ToolStatus.SelectedTemp.UTI;

                    _detectSoldering[stationEvent.StationPort].SelectedTemperature = selectedTemp;
                }
            }
            catch (Exception)
            {
                // Nothing...
            }
        }

        /// <summary>
        /// Finds the tool's index in port 0's ToolSettings; with no match it returns
        /// ToolSettings.Length, and indexing with that throws, which OnNext's catch absorbs.
        /// </summary>
        protected int SearchToolArray(int tool)
        {
            // Identify tool
            int i = 0;
            for (; i < _portData[0].ToolSettings.Length; i++)
            {
                if (tool == (byte)_portData[0].ToolSettings[i].Tool)
                {
                    break;
                }
            }
            return i;
        }
    }
}
