/*
 * Averages station samples into separate queues for continuous mode. ContinuousModeQueues gives
 * each registered queue a new ID and calls its Initialize with the station speed. Each AddData
 * call pushes the same sample into every queue, and any queue whose backlog passes MAX_QUEUE_DATA
 * is dropped. Each subclass sums per-port values over a window of samples; when the window is full
 * it appends one averaged ContinuousModeData to its list, which consumers drain oldest first with
 * GetData. The collection lock guards the dictionary, while each queue's own lock guards its list
 * and sums, so AddData and GetData on one queue do not interleave.
 */
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.ContinuousMode;
using System;
using System.Collections.Generic;
using System.Linq;
using static LannoTia.Stations.Domain.ContinuousMode.CContinuousModeStatus;

namespace LannoTia.Stations.Application.ContinuousMode
{
    /// <summary>
    /// Queue data for continuous mode
    /// </summary>
    internal abstract class ContinuousModeQueue
    {
        /// <summary>
        /// Set by Initialize to the key under which the collection stores this queue.
        /// ContinuousModeQueues.AddData looks the queue up again by this value, so it must match
        /// that key.
        /// </summary>
        public uint queueID;
        /// <summary>
        /// Finished averaged items, oldest at index 0. Dispose sets the list to null; after that,
        /// GetData and DataCount fall into their catch blocks and return a new item and 0.
        /// </summary>
        protected List<ContinuousModeData> _dataList = new List<ContinuousModeData>();
        protected object _lockObj = new object();
        /// <summary>
        /// Number of station samples averaged into one output item. It stays 1 until Initialize
        /// computes it and is never below 1, so the divisions in AddData never divide by zero.
        /// </summary>
        protected int _captureWindow = 1;
        /// <summary>
        /// Sequence number of the last emitted item. It is incremented before use, so the first
        /// item carries 1.
        /// </summary>
        protected ulong _userSequence;
        /// <summary>
        /// Samples summed in the current window. AddData resets it to 0 after it emits an item.
        /// </summary>
        protected int _captureMSCount;
        protected CContinuousModeStatus _continuousModeStatus;
        protected ContinuousModeQueue() { }

        /// <summary>
        /// Called at the end of Initialize, after _continuousModeStatus is set, so subclasses can
        /// size their sum arrays by its port count.
        /// </summary>
        protected abstract void InitializeData();
        public abstract void AddData(ContinuousModeData stationData);
        /// <summary>
        /// Only the soldering queue stores these values; the other subclasses return at once.
        /// </summary>
        public abstract void SetSolderingAssistantData(bool isSoldering, bool isCalibrating, int tenthsOfSecondSoldering, Domain.Ports.Port port);

        /// <summary>
        /// Initialize values with data from CMD_SET_CONTINUOUS_MODE_STATUS
        /// </summary>
        /// <param name="newQueueID"></param>
        /// <param name="continuousModeStatus">Data for continuous mode from CMD_SET_CONTINUOUS_MODE_STATUS</param>
        /// <param name="stationSpeed">Capture period (from station configuration)</param>
        public void Initialize(uint newQueueID, CContinuousModeStatus continuousModeStatus, SpeedContinuousMode stationSpeed)
        {
            queueID = newQueueID;
            _continuousModeStatus = continuousModeStatus;
            // Worked example: a requested period of 100 with a station period of 10 gives a window
            // of 10 samples. A request faster than the station period gets a window of 1 sample.
            Int32 reqspeed = SpeedFromEnum(continuousModeStatus.speed);
            Int32 cfgspeed = SpeedFromEnum(stationSpeed);
            _captureWindow = Math.Max(1, reqspeed / cfgspeed);

            // Runs last because subclasses size their arrays from the status set above. AddData
            // needs this to have run, because it writes into those arrays.
            InitializeData();
        }

        /// <summary>
        /// Empties and drops the list under the queue lock, so a concurrent AddData or GetData on
        /// this queue waits until it is done. The collection calls this when a queue is deleted or
        /// overflows.
        /// </summary>
        public void Dispose()
        {
            lock (_lockObj)
            {
                if (_dataList != null)
                {
                    _dataList.Clear();
                }
                _dataList = null;
            }
        }
        /// <summary>
        /// Extract data from queue
        /// </summary>
        /// <returns>Oldest data</returns>
        public ContinuousModeData GetData()
        {
            lock (_lockObj)
            {
                // When the queue is empty the caller gets this newly built item rather than null,
                // so DataCount is the way to tell an empty queue from a real item.
                ContinuousModeData returnData = new ContinuousModeData();
                try
                {
                    if (_dataList.Count > 0)
                    {
                        returnData = _dataList[0];
                        // Removing index 0 shifts the remaining items down, which keeps first-in
                        // first-out order.
                        _dataList.RemoveAt(0);
                    }
                }
                catch (Exception) { }
                return returnData;
            }
        }

        /// <summary>
        /// Queue current size
        /// </summary>
        /// <returns>Queue size</returns>
        public int DataCount()
        {
            lock (_lockObj)
            {
                try
                {
                    return _dataList.Count;
                }
                catch (Exception) { }
                return 0;
            }
        }

        private abstract class StAcumPortData { }
    }

    /// <summary>
    /// Collection of queues for continous mode
    /// Only active queues generate data.
    /// A queue is active when it contains data to send
    /// </summary>
    internal class ContinuousModeQueues
    {
        /// <summary>
        /// Backlog limit per queue. When a queue holds 5001 items after an add, AddData removes it,
        /// so a consumer that stops reading loses its queue and its memory no longer grows.
        /// </summary>
        private const Int32 MAX_QUEUE_DATA = 5000;
        /// <summary>
        /// Last ID handed out. IDs start at 1 and rise with each NewQueue, so a deleted ID is not
        /// handed out again by the next calls.
        /// </summary>
        private UInt32 _lastQueueID;
        private readonly Dictionary<uint, ContinuousModeQueue> _queueList;
        /// <summary>
        /// Station capture period, passed to each queue's Initialize to size its averaging window.
        /// </summary>
        private readonly SpeedContinuousMode _stationSpeed;
        private readonly object _lock = new object();

        /// <summary>
        /// Initialized collection of queues depending on Station speed capture period
        /// </summary>
        /// <param name="stationSpeed"></param>
        public ContinuousModeQueues(SpeedContinuousMode stationSpeed)
        {
            _stationSpeed = stationSpeed;
            _queueList = new Dictionary<uint, ContinuousModeQueue>();
        }

        /// <summary>
        /// Add new CONTINUOUS MODE QUEUE to Continuous Queue manager
        /// </summary>
        /// <param name="continuousModeStatus"></param>
        /// <param name="queuedata"></param>
        /// <returns>queueID added. ID provided to add/Get/Delete data within queue manager</returns>
        public uint NewQueue(CContinuousModeStatus continuousModeStatus, ContinuousModeQueue queuedata)
        {
            lock (_lock)
            {
                _lastQueueID++;

                // Initialize runs before the queue is stored, so AddData never meets a queue that
                // has no window or sum arrays.
                queuedata.Initialize(_lastQueueID, continuousModeStatus, _stationSpeed);
                _queueList.Add(_lastQueueID, queuedata);
                return _lastQueueID;
            }
        }

        /// <summary>
        /// Delete queueID from queue manager
        /// </summary>
        /// <param name="queueID"></param>
        public void DeleteQueue(UInt32 queueID)
        {
            lock (_lock)
            {

                // Unknown IDs are ignored. Dispose releases the queue's items before the queue
                // leaves the dictionary.
                if (_queueList.ContainsKey(queueID))
                {
                    _queueList[queueID].Dispose();
                    _queueList.Remove(queueID);
                }
            }
        }


        /// <summary>
        /// Get number of queues used
        /// </summary>
        /// <returns>Queue manager size</returns>
        public Int32 QueueCount()
        {
            return _queueList.Count;
        }

        /// <summary>
        /// Add station data for every continous mode queue
        /// </summary>
        /// <param name="data"></param>
        public void AddData(ContinuousModeData data)
        {
            lock (_lock)
            {
                // The IDs to drop are gathered first, because a Dictionary cannot be changed while
                // it is being enumerated.
                List<UInt32> queuesrem = new List<UInt32>();
                foreach (KeyValuePair<UInt32, ContinuousModeQueue> queueentry in _queueList)
                {
                    ContinuousModeQueue queue = queueentry.Value;
                    // Every queue receives the same sample, and each one decides for itself when
                    // its window is full.
                    queue.AddData(data);
                    // Discard queues with too much information
                    if (_queueList[queue.queueID].DataCount() > MAX_QUEUE_DATA)
                    {
                        queuesrem.Add(queue.queueID);
                    }
                }

                foreach (UInt32 queueID in queuesrem)
                {
                    // Dropped queues disappear without notice: a later GetData on that ID throws,
                    // and DataCount returns 0.
                    _queueList[queueID].Dispose();
                    _queueList.Remove(queueID);
                }
            }
        }

        /// <summary>
        /// Extract data from one queue ID
        /// </summary>
        /// <param name="queueID"></param>
        /// <returns>The queue oldest data</returns>
        public ContinuousModeData GetData(UInt32 queueID)
        {
            ContinuousModeData returnData = new ContinuousModeData();
            lock (_lock)
            {
                // An unknown or removed ID throws a plain Exception, while an existing empty queue
                // returns a new item. Callers can check ContainsQueue first to avoid the throw.
                if (_queueList.ContainsKey(queueID))
                    returnData = _queueList[queueID].GetData();
                else
                    throw new Exception();
            }
            return returnData;
        }

        /// <summary>
        /// Get number of items within <paramref name="queueID"/>
        /// </summary>
        /// <param name="queueID"></param>
        /// <returns>Queue size</returns>
        public Int32 DataCount(UInt32 queueID)
        {
            Int32 queueSize = 0;
            lock (_lock)
            {
                // Unknown IDs report 0, the same as an empty queue.
                if (_queueList.ContainsKey(queueID))
                {
                    queueSize = _queueList[queueID].DataCount();
                }
            }
            return queueSize;
        }

        public bool ContainsQueue(uint queueID)
        {
            return _queueList.ContainsKey(queueID);
        }

        /// <summary>
        /// Set soldering assistant data for every continous mode queue
        /// </summary>
        internal void SetSolderingAssistantData(bool isSoldering, bool isCalibrating, int tenthsOfSecondSoldering, Domain.Ports.Port port)
        {
            lock (_lock)
            {
                foreach (KeyValuePair<UInt32, ContinuousModeQueue> queueentry in _queueList)
                {
                    // Passes the call to every queue. Only queues that store assistant data act on
                    // it.
                    queueentry.Value.SetSolderingAssistantData(isSoldering, isCalibrating, tenthsOfSecondSoldering, port);
                }
            }
        }
    }

    /// <summary>
    /// Queue data for continuous mode
    /// </summary>
    internal class ContinuousModeQueue_HA : ContinuousModeQueue
    {
        /// <summary>
        /// Running sums for one enabled port over the current window. Temperatures are summed as
        /// their UTI integers and turned back into CTemperature after averaging.
        /// </summary>
        private struct StAcumPortData
        {
            public Int32 temperatureUTI;
            public Int32 externalTcTempUTI;
            public Int32 power;
            public Int32 flow;
        }
        /// <summary>
        /// One entry per enabled port, sized from PortCount in InitializeData.
        /// </summary>
        private StAcumPortData[] _acumData;

        protected override void InitializeData()
        {
            _acumData = new StAcumPortData[_continuousModeStatus.PortCount()];
        }

        public override void AddData(ContinuousModeData stationData)
        {
            lock (_lockObj)
            {
                // Counts this sample toward the window before summing, so the check below fires on
                // the call that brings the count to _captureWindow.
                _captureMSCount++;
                // port walks the station's port slots, while pdata advances only for ports whose
                // flag is set, which packs enabled ports into consecutive sum slots. Example: with
                // port2 and port4 enabled, station ports 1 and 3 fill slots 0 and 1.
                for (Int32 port= 0, pdata=0; port  < stationData.data.Length; port++)
                {
                    if ((port == 0 && _continuousModeStatus.port1) || (port == 1 && _continuousModeStatus.port2) || (port == 2 && _continuousModeStatus.port3) || (port == 3 && _continuousModeStatus.port4))
                    {
                        _acumData[pdata].power += ((ContinuousModePortData_HA)stationData.data[port]).power;
                        _acumData[pdata].flow += ((ContinuousModePortData_HA)stationData.data[port]).flow;
                        _acumData[pdata].temperatureUTI += ((ContinuousModePortData_HA)stationData.data[port]).temperature.UTI;
                        _acumData[pdata].externalTcTempUTI += ((ContinuousModePortData_HA)stationData.data[port]).externalTcTemp.UTI;
                        pdata++;
                    }
                }


                // Window full: emit one item holding the integer average of each sum. Example:
                // with a window of 10, power samples summing to 1234 give 123, because the
                // division truncates.
                if (_captureMSCount == _captureWindow)
                {
                    _userSequence++;
                    ContinuousModeData newmodedata = new ContinuousModeData();
                    newmodedata.sequence = _userSequence;
                    newmodedata.data = new ContinuousModePortData_HA[_continuousModeStatus.PortCount()];
                    // Each slot gets its own object so the casts below have an object to fill.
                    for (Int32 pdata = 0; pdata < _continuousModeStatus.PortCount(); pdata++)
                    {
                        newmodedata.data[pdata] = new ContinuousModePortData_HA();
                    }

                    // Uses the same enabled-port mapping as the summing loop, so slot pdata here
                    // refers to the same sums taken above.
                    for (Int32 port = 0, pdata = 0; port < stationData.data.Length; port++)
                    {
                        if ((port == 0 && _continuousModeStatus.port1) || (port == 1 && _continuousModeStatus.port2) || (port == 2 && _continuousModeStatus.port3) || (port == 3 && _continuousModeStatus.port4))
                        {
                            ContinuousModePortData_HA entryData = (ContinuousModePortData_HA)newmodedata.data[pdata];
                            entryData.power = _acumData[pdata].power / _captureWindow;
                            entryData.flow = _acumData[pdata].flow / _captureWindow;
                            entryData.temperature = new CTemperature(_acumData[pdata].temperatureUTI / _captureWindow);
                            entryData.externalTcTemp = new CTemperature(_acumData[pdata].externalTcTempUTI / _captureWindow);

                            // Port, time to stop and status are not averaged. They are copied from
                            // the sample that closed the window.
                            entryData.port = ((ContinuousModePortData_HA)stationData.data[port]).port;
                            entryData.timeToStop = ((ContinuousModePortData_HA)stationData.data[port]).timeToStop;
                            entryData.status = ((ContinuousModePortData_HA)stationData.data[port]).status;
                            // new data
                            _acumData[pdata].power = 0;
                            _acumData[pdata].flow = 0;
                            _acumData[pdata].temperatureUTI = 0;
                            _acumData[pdata].externalTcTempUTI = 0;
                            pdata++;
                        }
                    }
                    // The item is appended only once it is complete, and under _lockObj, so
                    // GetData never sees a half-filled entry.
                    _dataList.Add(newmodedata);
                    // Resetting the counter starts the next window. The per-port sums were already
                    // cleared inside the loop.
                    _captureMSCount = 0;
                }
            }
        }
        public override void SetSolderingAssistantData(bool isSoldering, bool isCalibrating, int tenthsOfSecondSoldering, Domain.Ports.Port port)
        {
            // This queue type keeps no assistant data, so the call does nothing.
            return;
        }
    }

    internal class ContinuousModeQueue_PH : ContinuousModeQueue
    {
        /// <summary>
        /// Running sums per enabled port for power and the four external thermocouple readings. The
        /// thermocouple readings are summed as UTI integers.
        /// </summary>
        struct StAcumPortData
        {
            public Int32 power;
            public int externalTC1_TempUTI;
            public int externalTC2_TempUTI;
            public int externalTC3_TempUTI;
            public int externalTC4_TempUTI;
        }
        private StAcumPortData[] _acumData;
        protected override void InitializeData()
        {
            _acumData = new StAcumPortData[_continuousModeStatus.PortCount()];
        }

        public override void AddData(ContinuousModeData stationData)
        {
            lock (_lockObj)
            {
                _captureMSCount++;
                // Uses the same enabled-port packing as the other queue types: pdata counts only
                // ports whose flag is set.
                for (Int32 port = 0, pdata = 0; port < stationData.data.Length; port++)
                {
                    if ((port == 0 && _continuousModeStatus.port1) || (port == 1 && _continuousModeStatus.port2) || (port == 2 && _continuousModeStatus.port3) || (port == 3 && _continuousModeStatus.port4))
                    {
                        _acumData[pdata].power += ((ContinuousModePortData_PH)stationData.data[port]).power;
                        _acumData[pdata].externalTC1_TempUTI += ((ContinuousModePortData_PH)stationData.data[port]).externalTC1_Temp.UTI;
                        _acumData[pdata].externalTC2_TempUTI += ((ContinuousModePortData_PH)stationData.data[port]).externalTC2_Temp.UTI;
                        _acumData[pdata].externalTC3_TempUTI += ((ContinuousModePortData_PH)stationData.data[port]).externalTC3_Temp.UTI;
                        _acumData[pdata].externalTC4_TempUTI += ((ContinuousModePortData_PH)stationData.data[port]).externalTC4_Temp.UTI;
                        pdata++;
                    }
                }

                // When the window is full, power and the four temperatures are averaged with
                // truncating integer division. The state fields below are copied from the last
                // sample only.
                if (_captureMSCount == _captureWindow)
                {
                    _userSequence++;
                    ContinuousModeData newmodedata = new ContinuousModeData();
                    newmodedata.sequence = _userSequence;
                    newmodedata.data = new ContinuousModePortData_PH[_continuousModeStatus.PortCount()];
                    for (Int32 pdata = 0; pdata < _continuousModeStatus.PortCount(); pdata++)
                    {
                        newmodedata.data[pdata] = new ContinuousModePortData_PH();
                    }
                    for (Int32 port = 0, pdata = 0; port < stationData.data.Length; port++)
                    {
                        if ((port == 0 && _continuousModeStatus.port1) || (port == 1 && _continuousModeStatus.port2) || (port == 2 && _continuousModeStatus.port3) || (port == 3 && _continuousModeStatus.port4))
                        {
                            ContinuousModePortData_PH entryData = (ContinuousModePortData_PH)newmodedata.data[pdata];
                            entryData.power = _acumData[pdata].power / _captureWindow;
                            entryData.externalTC1_Temp = new CTemperature(_acumData[pdata].externalTC1_TempUTI / _captureWindow);
                            entryData.externalTC2_Temp = new CTemperature(_acumData[pdata].externalTC2_TempUTI / _captureWindow);
                            entryData.externalTC3_Temp = new CTemperature(_acumData[pdata].externalTC3_TempUTI / _captureWindow);
                            entryData.externalTC4_Temp = new CTemperature(_acumData[pdata].externalTC4_TempUTI / _captureWindow);

                            entryData.port = ((ContinuousModePortData_PH)stationData.data[port]).port;
                            entryData.timeToStop = ((ContinuousModePortData_PH)stationData.data[port]).timeToStop;

                            // On/off states are taken as they stand in the closing sample; they
                            // are not combined across the window.
                            entryData.PedalStatus_OnOff = ((ContinuousModePortData_PH)stationData.data[port]).PedalStatus_OnOff;
                            entryData.PedalConnected_OnOff = ((ContinuousModePortData_PH)stationData.data[port]).PedalConnected_OnOff;
                            entryData.InternalFan_OnOff = ((ContinuousModePortData_PH)stationData.data[port]).InternalFan_OnOff;
                            entryData.ZoneA_OnOff = ((ContinuousModePortData_PH)stationData.data[port]).ZoneA_OnOff;
                            entryData.ZoneB_OnOff = ((ContinuousModePortData_PH)stationData.data[port]).ZoneB_OnOff;
                            entryData.HeaterStatus_OnOff = ((ContinuousModePortData_PH)stationData.data[port]).HeaterStatus_OnOff;

                            // new data
                            _acumData[pdata].power = 0;
                            _acumData[pdata].externalTC1_TempUTI = 0;
                            _acumData[pdata].externalTC2_TempUTI = 0;
                            _acumData[pdata].externalTC3_TempUTI = 0;
                            _acumData[pdata].externalTC4_TempUTI = 0;
                            pdata++;
                        }
                    }
                    // Appended under _lockObj; the counter reset that follows starts the next
                    // window.
                    _dataList.Add(newmodedata);
                    _captureMSCount = 0;
                }
            }
        }
        public override void SetSolderingAssistantData(bool isSoldering, bool isCalibrating, int tenthsOfSecondSoldering, Domain.Ports.Port port)
        {
            // This queue type keeps no assistant data, so the call does nothing.
            return;
        }
    }


    internal class ContinuousModeQueue_SOLD : ContinuousModeQueue
    {
        /// <summary>
        /// Sums of power and temperature UTI for each enabled port over the current window.
        /// </summary>
        private struct StAcumPortData
        {
            public Int32 temperatureUTI;
            public Int32 power;
        }
        private StAcumPortData[] _acumData;
        // for DD, DDE, DM, DME, PSE tweez and... soldering assistant
        private struct StSolderingAssistantData
        {
            public bool isSoldering;
            public bool isCalibrating;
            public int tenthsOfSecondSoldering;
        }
        /// <summary>
        /// Latest assistant state for each enabled port. SetSolderingAssistantData writes it and
        /// AddData reads it when an item is emitted. It uses the same packed slot order as
        /// _acumData.
        /// </summary>
        private StSolderingAssistantData[] _solderingAssistantData;
        /// <summary>
        /// Reported as tenthsOfSecondSoldering whenever a slot's stored state is not soldering.
        /// This includes the time before any assistant data arrives, since the array starts with
        /// every flag false.
        /// </summary>
        private readonly int _nativeAssistantTeenthOfSecondDelay;

        public ContinuousModeQueue_SOLD(int nativeAssistantTeenthOfSecondDelay)
        {
            _nativeAssistantTeenthOfSecondDelay = nativeAssistantTeenthOfSecondDelay;
        }

        protected override void InitializeData()
        {
            _acumData = new StAcumPortData[_continuousModeStatus.PortCount()];
            // Both arrays are sized by PortCount, so a slot index means the same port in each.
            _solderingAssistantData = new StSolderingAssistantData[_continuousModeStatus.PortCount()];
        }
        public override void AddData(ContinuousModeData stationData)
        {
            lock (_lockObj)
            {
                _captureMSCount++;
                for (Int32 port = 0, pdata = 0; port < stationData.data.Length; port++)
                {
                    if ((port == 0 && _continuousModeStatus.port1) || (port == 1 && _continuousModeStatus.port2) || (port == 2 && _continuousModeStatus.port3) || (port == 3 && _continuousModeStatus.port4))
                    {
                        _acumData[pdata].power += ((ContinuousModePortData_SOLD)stationData.data[port]).power;
                        _acumData[pdata].temperatureUTI += ((ContinuousModePortData_SOLD)stationData.data[port]).temperature.UTI;
                        pdata++;
                    }
                }


                // Window full: average power and temperature, copy the state flags from the
                // closing sample, and choose the soldering time from the assistant data.
                if (_captureMSCount == _captureWindow)
                {
                    _userSequence++;
                    ContinuousModeData newmodedata = new ContinuousModeData();
                    newmodedata.sequence = _userSequence;
                    newmodedata.data = new ContinuousModePortData_SOLD[_continuousModeStatus.PortCount()];
                    for (Int32 pdata = 0; pdata < _continuousModeStatus.PortCount(); pdata++)
                    {
                        newmodedata.data[pdata] = new ContinuousModePortData_SOLD();
                    }

                    for (Int32 port = 0, pdata = 0; port < stationData.data.Length; port++)
                    {
                        if ((port == 0 && _continuousModeStatus.port1) || (port == 1 && _continuousModeStatus.port2) || (port == 2 && _continuousModeStatus.port3) || (port == 3 && _continuousModeStatus.port4))
                        {
                            ContinuousModePortData_SOLD entryData = (ContinuousModePortData_SOLD)newmodedata.data[pdata];
                            entryData.power = _acumData[pdata].power / _captureWindow;
                            entryData.temperature = new CTemperature(_acumData[pdata].temperatureUTI / _captureWindow);
                            entryData.port = ((ContinuousModePortData_SOLD)stationData.data[port]).port;
                            entryData.status = ((ContinuousModePortData_SOLD)stationData.data[port]).status;
                            entryData.portEnabled = ((ContinuousModePortData_SOLD)stationData.data[port]).portEnabled;
                            entryData.desoldering = ((ContinuousModePortData_SOLD)stationData.data[port]).desoldering;
                            entryData.soldering = ((ContinuousModePortData_SOLD)stationData.data[port]).soldering;
                            entryData.calibrating = ((ContinuousModePortData_SOLD)stationData.data[port]).calibrating;
                            // Example: if the assistant last reported soldering with 25 tenths for
                            // this slot, 25 is sent. Otherwise the delay given to the constructor
                            // is sent.
                            entryData.tenthsOfSecondSoldering = _solderingAssistantData[pdata].isSoldering ?
                                _solderingAssistantData[pdata].tenthsOfSecondSoldering : _nativeAssistantTeenthOfSecondDelay;

                            // new data
                            _acumData[pdata].power = 0;
                            _acumData[pdata].temperatureUTI = 0;
                            pdata++;
                        }
                    }
                    _dataList.Add(newmodedata);
                    _captureMSCount = 0;
                }
            }
        }

        public override void SetSolderingAssistantData(bool isSoldering, bool isCalibrating,int tenthsOfSecondSoldering, Domain.Ports.Port port)
        {
            // Converts the Port value to an index compared with 0..3. The loop counts enabled
            // ports to find that index's packed slot. Example: with port2 and port4 enabled and
            // pos 3, index 1 takes slot 0, then index 3 matches and writes slot 1. A pos outside
            // 0..3, or one whose flag is not set, writes nothing.
            Int32 pos = (Int32)port;
            for (int port1 = 0, port2 = 0; port1 < 4; port1++)
            {
                if ((port1 == 0 && _continuousModeStatus.port1) || (port1 == 1 && _continuousModeStatus.port2) || (port1 == 2 && _continuousModeStatus.port3) || (port1 == 3 && _continuousModeStatus.port4))
                {
                    if (pos == port1)
                    {
                        _solderingAssistantData[port2].isSoldering = isSoldering;
                        _solderingAssistantData[port2].isCalibrating = isCalibrating;
                        _solderingAssistantData[port2].tenthsOfSecondSoldering = tenthsOfSecondSoldering;
                    }
                    port2++;
                }
            }
        }
    }
}
