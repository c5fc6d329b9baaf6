/*
 * Watches each port of one station for soldering and calibration in the background and reports
 * changes as topic strings on the station message monitor. A worker loop started by the
 * constructor drains continuous-mode packets from one queue every 100 ms. It feeds each sample to
 * that port's detector, writes the live state back to the queue list, and publishes on/off topics
 * when the state flips. When a soldering ends, either the station is asked for its own result, or
 * energy and similarity are worked out here and stored in the port's status. Subscribed messages
 * keep each detector's temperature, tool and reference curve in step with the station.
 */
using DataMILEVIA;
using LannoTia.Modules.CommunicationMILEVIA;
using System;
using System.Threading.Tasks;
using StationsMILEVIA;
using StationsMILEVIA.Frames;
using PelviTo.DetectSoldering;
using PelviTo.AnomalyDetection;
using Newtonsoft.Json;
using EvsaTix.Station;
using PelviTo.Statistics;
using System.Linq;
using EvsaTix.General;

namespace LannoTia.Modules.StationsMILEVIA.Assistant
{
    internal class SolderingAssistant: IObserver<string>
    {
        /// <summary>
        /// Pause between passes of the worker. Every packet counted at the start of a pass is
        /// handled in that pass.
        /// </summary>
        private const int MILLISECONDS_TICK_SOLDERING_ANALYSIS = 100; //consulta cada 100ms

        private readonly string _uuid;
        private readonly uint _queueID;        
        private readonly int _maxPowerLimit;

        private readonly ContinuousModeQueueListStation _continuousModeQueueList;
        private readonly EvsaTix.Station.StationData _stationData;
        private readonly PortData[] _portData;
        private readonly SendFrame _sendFrame;

        /// <summary>
        /// Cleared by Dispose. The worker reads it only at the top of each pass, so it stops after
        /// its current pass and sleep.
        /// </summary>
        private bool _isAliveWorkerSolderingAnalysis;

        /// <summary>
        /// One detector per port, indexed by the port's numeric value.
        /// </summary>
        private readonly IDetectSoldering[] _detectSoldering;
        /// <summary>
        /// Filled only for stations without Features.Assistant; otherwise the entries stay null,
        /// which is why callers reach them through ?..
        /// </summary>
        private readonly SolderingAnomalyDetection[] _solderingAnomalyDetection;        
        /// <summary>
        /// Handle returned by subscribing to StationMessageMonitor. Disposing it in Unsubscribe
        /// stops OnNext deliveries.
        /// </summary>
        private readonly IDisposable _unsubscriber;

        #region Constructor / Dispose

        public SolderingAssistant(string UUID, uint queueID, int maxPowerLimit, ContinuousModeQueueListStation continuousModeQueueList, EvsaTix.Station.StationData stationData, PortData[] portData, SendFrame sendFrame)
        {
            _isAliveWorkerSolderingAnalysis = true;
            _uuid = UUID;
            _queueID = queueID;
            _maxPowerLimit = maxPowerLimit;
            _continuousModeQueueList = continuousModeQueueList;
            _stationData = stationData;
            _portData = portData;
            _sendFrame = sendFrame;
            _detectSoldering = new IDetectSoldering[_portData.Length];
            _solderingAnomalyDetection = new SolderingAnomalyDetection[_portData.Length];
            // Stations with Features.Assistant get the native detector, driven by the station's
            // own soldering and calibrating flags. Other stations get a streaming detector set to
            // the station's regulation and the tool now on the port, plus an anomaly detector that
            // scores each soldering.
            for (int i = 0; i < _portData.Length; ++i)
            {
                if (_stationData.Info.Features.Assistant)
                {
                    _detectSoldering[i] = new NativeDetectSoldering();
                }
                else
                {
                    _detectSoldering[i] = new StreamingDetectSoldering(null)
                    {
                        Regulation = (int)_stationData.Info.Features.Regulation,
                        Tool = _portData[i].ToolStatus.ConnectedTool.ToString()
                    };
                    _solderingAnomalyDetection[i] = new SolderingAnomalyDetection();
                }
            }
            // From here on, OnNext can be called alongside the worker started next, and both read
            // and replace entries of _detectSoldering.
            _unsubscriber = StationMessageMonitor.GetInstance().Subscribe(this);

            //ejecuta el hilo de la cola de mensajes
            Task.Run(() => Do_SolderingAnalysis());
        }

        /// <summary>
        /// Message delivery stops first, and then the worker ends after its current pass. The task
        /// started by the constructor is not awaited.
        /// </summary>
        public void Dispose()
        {
            Unsubscribe();
            _isAliveWorkerSolderingAnalysis = false;
        }
#endregion

        /// <summary>
        /// Builds a reference-soldering record from the port's last captured soldering and
        /// maintenance power. It adds the port's selected temperature, the power limit, the tool
        /// code and a model string joined as Model_ModelType_ModelVersion. The port's enum value
        /// indexes the per-port arrays.
        /// </summary>
        public byte[] GenerateReferenceSoldering(EvsaTix.Station.Port port)
        {
            var detector = _detectSoldering[(int)port];
            return ParserReferenceSoldering.GenerateReferenceSoldering(detector.GetSolderingInfo(), detector.MaintenancePower, _portData[(int)port].ToolStatus.SelectedTemp.UTI, _maxPowerLimit, (int)((byte)_portData[(int)port].ToolStatus.ConnectedTool), $"{_stationData.Info.Model}_{_stationData.Info.ModelType}_{_stationData.Info.ModelVersion}");
        }

        #region Soldering Assistant
        private void Do_SolderingAnalysis()
        {
            while (_isAliveWorkerSolderingAnalysis)
            {
                try
                {
                    // The packet count is read once, so packets that arrive during the pass wait
                    // for the next one. GetData is called once for each counted packet.
                    var numPackets = _continuousModeQueueList.DataCount(_queueID);
                    for (int packetIndex = 0; packetIndex < numPackets; ++packetIndex)
                    {
                        var elements = _continuousModeQueueList.GetData(_queueID).data;
                        foreach (var element in elements)
                        {
                            // The element's port value indexes the per-port arrays, so it must be
                            // below _portData.Length.
                            var detectSoldering = _detectSoldering[(int)element.port];
                            bool isToolOutsideStand = element.status == ToolStatus_SOLD.OUT_OF_STAND;
                            // The state before Add is kept so the transitions below can be found.
                            // TOOL_OUTSIDE_STAND counts as calibrating for the topics.
                            bool wasSoldering = detectSoldering.Status == SolderingStatus.SOLDERING;
                            bool wasCalibrating = detectSoldering.Status == SolderingStatus.CALIBRATING || detectSoldering.Status == SolderingStatus.TOOL_OUTSIDE_STAND;
                            
                            // The last two arguments are the soldering and calibrating flags sent
                            // by the station, and the result is the detector's running sample
                            // count.
                            int analizedElements = detectSoldering.Add(element.power, element.temperature.UTI, isToolOutsideStand, element.soldering == OnOff.ON, element.calibrating == OnOff.ON);
                            
                            bool isSoldering = detectSoldering.Status == SolderingStatus.SOLDERING;
                            bool isCalibrating = detectSoldering.Status == SolderingStatus.CALIBRATING || detectSoldering.Status == SolderingStatus.TOOL_OUTSIDE_STAND;
                            // Samples since the current or last soldering start: a start of 15 and
                            // a count of 40 give 25. With the native detector, start is -1 before
                            // any soldering, so this is the count plus one.
                            var ticksPassed = analizedElements - detectSoldering.GetSolderingInfo().start;
                            _continuousModeQueueList.SetSolderingAssistantData(isSoldering, isCalibrating, ticksPassed, element.port);

                            // Soldering has just ended on this port.
                            if (wasSoldering && !isSoldering)
                            {
                                if (_stationData.Info.Features.Assistant)
                                {
                                    // Stations with their own assistant are asked for their
                                    // soldering result instead of having it worked out here.
                                    _sendFrame.ReadSolderingResult(element.port);
                                }
                                else
                                {
                                    var analysis = _solderingAnomalyDetection[(int)element.port];
                                    // Mean power over the soldering less the maintenance power.
                                    // For example, a sum of 60000 over 100 ticks gives 600, and
                                    // with 100 maintenance the result is 500.
                                    double power = ((double)detectSoldering.GetSolderingInfo().power.Sum() / ticksPassed) - detectSoldering.MaintenancePower;
                                    // Scales by the power limit over 1000: 500 with a limit of 200
                                    // gives 100. A negative result is stored as 0 on the next
                                    // line.
                                    double mw = power / 1000 * _maxPowerLimit;
                                    var solderingResult = _portData[(int)element.port].ToolStatus.SolderingResult;
                                    solderingResult.Energy = Math.Max(0, (int)mw);
                                    // Compares the captured power curve with the reference last
                                    // set through SetReferenceSoldering.
                                    solderingResult.Similarity = analysis.Compare(detectSoldering.GetSolderingInfo().power.ToArray());
                                    solderingResult.TenthsOfSecondSoldering = ticksPassed;
                                    // Three topics follow: soldering off with its length, then the
                                    // energy and the similarity of the last soldering.
                                    var topic = $@"station/{_uuid}/port/{(int)element.port}/status/soldering/{OnOff.OFF}/{ticksPassed}";
                                    StationMessageMonitor.GetInstance().StationMessage(topic);
                                    topic = $@"station/{_uuid}/port/{(int)element.port}/status/lastsoldering/energy/{solderingResult.Energy}";
                                    StationMessageMonitor.GetInstance().StationMessage(topic);
                                    topic = $@"station/{_uuid}/port/{(int)element.port}/status/lastsoldering/similarity/{solderingResult.Similarity}";
                                    StationMessageMonitor.GetInstance().StationMessage(topic);
                                }
                            }
                            // At a start, ticksPassed is the distance back to the start. With the
                            // native detector that is NUM_SAMPLES_DETECTION_DELAY.
                            if (!wasSoldering && isSoldering)
                            {
                                var topic = $@"station/{_uuid}/port/{(int)element.port}/status/soldering/{OnOff.ON}/{ticksPassed}";
                                StationMessageMonitor.GetInstance().StationMessage(topic);
                            }
                            // Calibrating topics carry only on or off.
                            if (wasCalibrating && !isCalibrating)
                            {
                                var topic = $@"station/{_uuid}/port/{(int)element.port}/status/calibrating/{OnOff.OFF}";
                                StationMessageMonitor.GetInstance().StationMessage(topic);
                            }
                            if (!wasCalibrating && isCalibrating)
                            {
                                var topic = $@"station/{_uuid}/port/{(int)element.port}/status/calibrating/{OnOff.ON}";
                                StationMessageMonitor.GetInstance().StationMessage(topic);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Also reached after a pass throws. The exception is discarded and polling goes
                // on.
                System.Threading.Thread.Sleep(MILLISECONDS_TICK_SOLDERING_ANALYSIS);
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

        // Recibe los mensajes del StationMessageMonitor
        public virtual void OnNext(string value)
        {
            // Topics are slash-separated. Four parts mean
            // station/{uuid}/assistant/listreferencesoldering; seven or more mean a port status or
            // settings message. Topics for another station UUID are ignored.
            var data = value.Split('/');
            if (data.Length == 4)
            {
                if (data[0] == "station")
                {
                    var station = data[1];

                    //Comprueba el número de estación si no es la que busca deja de procesar
                    if (_uuid != station)
                    {
                        return;
                    }

                    if (data[2] == "assistant")
                    {
                        if (data[3] == "listreferencesoldering")
                        {
                            // Reloads each port's selected reference curve into its anomaly
                            // detector. Ports without one are skipped by ?., and a name not found
                            // in the settings leaves the old curve.
                            for (int i=0; i<_portData.Length; ++i)
                            {
                                var nameReferenceSoldering = _portData[i].ToolStatus.SelectedReferenceSoldering;
                                var reference = _stationData.Settings.ReferenceSolderings.Find(x => x.Name == nameReferenceSoldering);
                                if (reference != null)
                                {
                                    var array = ParserReferenceSoldering.GetPower(reference.Data);
                                    _solderingAnomalyDetection[i]?.SetReferenceSoldering(array);
                                }
                            }
                            return;
                        }
                    }
                } 
            }

            //22 = station/{0}/port/{1}/status/connectedtool/{2}
            //24 = station/{0}/port/{1}/status/selectedreferencesoldering/{2}
            //24 = station/{0}/port/{1}/status/selectedtemp/{2}
            if( data.Length >= 7)
            { 
                if (data[0] == "station")
                { 
                    var station = data[1];

                    //Comprueba el número de estación si no es la que busca deja de procesar
                    if (_uuid != station)
                    {
                        return;
                    }

                    if (data[2]=="port")
                    {
                        // The port number indexes the per-port arrays, so it must be below
                        // _portData.Length.
                        var port = int.Parse(data[3]);
                        if (data[4] == "status")
                        {
                            if (data[5] == "connectedtool")
                            {
                                // On a tool change, a station without its own assistant gets a
                                // fresh streaming detector with the current temperature and tool,
                                // which drops any capture in progress. Native detectors are kept.
                                if (!_stationData.Info.Features.Assistant)
                                {
                                    var detector = new StreamingDetectSoldering(null)
                                    {
                                        Regulation = (int)_stationData.Info.Features.Regulation,
                                        SelectedTemperature = _portData[port].ToolStatus.SelectedTemp.UTI,
                                        Tool = _portData[port].ToolStatus.ConnectedTool.ToString()
                                    };
                                    _detectSoldering[port] = detector;
                                }                               
                                
                                return;
                            }
                            else if (data[5] == "selectedtemp")
                            {                             
                                // The new temperature is taken from the last part of the topic.
                                var temperature = int.Parse(data[6]);
                                _detectSoldering[port].SelectedTemperature = temperature;
                                return;
                            }
                            else if (data[5] == "selectedreferencesoldering")
                            {
                                // An unknown name leaves the current reference in place.
                                var nameReferenceSoldering = data[6];
                                var reference = _stationData.Settings.ReferenceSolderings.Find(x => x.Name == nameReferenceSoldering);
                                if (reference != null)
                                {
                                    var array = ParserReferenceSoldering.GetPower(reference.Data);
                                    _solderingAnomalyDetection[port]?.SetReferenceSoldering(array);
                                }
                            }
                        }
                        else if (data[4] == "settings")
                        {
                            #region Assistant temperature
                            // Settings topics carry the tool slot in the sixth part and the
                            // setting name in the eighth; only "levels" is handled.
                            var slotNumber = int.Parse(data[5]);
                            if (data[7] == "levels")
                            {
                                //If Levels is on, we take the sellected temperature for the tool.
                                if (_portData[port].ToolSettings[slotNumber].Name == _portData[port].ToolStatus.ConnectedTool.ToString())
                                {
                                    var levels = _portData[port].ToolSettings[slotNumber].Levels;
                                    // Applies only when the slot's tool name matches the connected
                                    // tool. With levels on, the temperature of the selected level
                                    // is used; otherwise the port's selected temperature is used.
                                    // The detector is changed only when the value differs.
                                    int assistTempValue = (levels.LevelsOnOff == OnOff.ON)
                                        ? levels.LevelsTemp[(byte)levels.LevelsTempSelect].UTI
                                        : _portData[port].ToolStatus.SelectedTemp.UTI;
                                    if (_detectSoldering[port].SelectedTemperature != assistTempValue)
                                    {
                                        _detectSoldering[port].SelectedTemperature = assistTempValue;
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
        }
        #endregion
    }
}
