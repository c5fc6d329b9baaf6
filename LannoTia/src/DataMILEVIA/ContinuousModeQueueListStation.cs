using EvsaTix.Station;
using System;
using System.Collections.Generic;

namespace DataMILEVIA
{
    /// <summary>
    /// Contains a list of ContinuousModeQueue. the station class has a object of this class to
    /// communicate with the different queue asking a for the continuous mode data.
    /// </summary>
    public class ContinuousModeQueueListStation
    {
        //Protect from to much data in the queue if it is not cleared
        private const int MAX_QUEUE_DATA = 5000;

        /// <summary>
        /// Guards the dictionary and the id counter for all locked members.
        /// </summary>
        readonly object _lock = new object();
        /// <summary>
        /// Ids start at 1 because the counter is incremented before use, and a deleted id is not
        /// handed out again.
        /// </summary>
        private uint _lastQueueID = 0;
        private readonly Dictionary<uint, ContinuousModeQueue> _queueList;
        private readonly CContinuousModeStatus.SpeedContinuousMode _stationSpeed;

        public ContinuousModeQueueListStation(CContinuousModeStatus.SpeedContinuousMode stationSpeed)
        {
            _stationSpeed = stationSpeed;
            _queueList = new Dictionary<uint, ContinuousModeQueue>();
        }
        /// <summary>
        /// Creates a new queue for different querys
        /// </summary>
        /// <param name="continuousModeStatus">Info to discard non existing status</param>
        /// <returns>Id of the new queue</returns>
        public uint NewQueue(CContinuousModeStatus continuousModeStatus, ContinuousModeQueue queuedata)
        {
            lock (_lock)
            {
                _lastQueueID++;
                // If Initialize throws, the queue is not added and its id is skipped.
                queuedata.Initialize(_lastQueueID, continuousModeStatus, _stationSpeed);
                _queueList.Add(_lastQueueID, queuedata);
                return _lastQueueID;
            }
        }
        /// <summary>
        /// Deletes the data of a queue. Used when the query object ends
        /// </summary>
        /// <param name="queueID">queue id</param>
        public void DeleteQueue(uint queueID)
        {
            lock (_lock)
            {
                // An unknown id is ignored.
                if (_queueList.ContainsKey(queueID))
                {
                    _queueList[queueID].Dispose();
                    _queueList.Remove(queueID);
                }
            }
        }
        /// <summary>
        /// 
        /// Returns the number of queues
        /// 
        /// </summary>
        public int QueueCount()
        {
            return _queueList.Count;
        }
        /// <summary>
        /// Add data to all existing queues
        /// </summary>
        /// <param name="data">station data from continuous mode response </param>
        public void AddData( ContinuousModeData data)
        {
            lock (_lock)
            {
                // Overfull queues are collected and removed after the loop because changing a
                // Dictionary while enumerating it throws.
                List<uint> queuesToDelete = new List<uint>();

                foreach (KeyValuePair<uint, ContinuousModeQueue> queueData in _queueList)
                {
                    ContinuousModeQueue queue = queueData.Value;

                    queue.AddData(data);
                    // Looks the queue up by queue.queueID, which must match the key it was stored
                    // under. A queue holding more than MAX_QUEUE_DATA entries is dropped, and
                    // later GetData calls with its id throw.
                    if (_queueList[queue.queueID].DataCount() > MAX_QUEUE_DATA)
                    {
                        queuesToDelete.Add(queue.queueID);
                    }
                }

                foreach( uint uiQueueId in queuesToDelete)
                {
                    _queueList[uiQueueId].Dispose();
                    _queueList.Remove(uiQueueId);
                }
            }
        }
        /// <summary>
        /// 
        /// Returns the continuous mode data for a queue
        /// 
        /// </summary>
        /// <param name="queueID">queue id</param>
        /// <returns>Station data with continuous mode format </returns>
        public ContinuousModeData GetData(uint queueID)
        {
            ContinuousModeData queueData = new ContinuousModeData();

			lock (_lock)
			{
                // Unlike DataCount, an unknown or dropped id throws here instead of returning
                // empty data.
                if (_queueList.ContainsKey(queueID))
                {
                    queueData = _queueList[queueID].GetData();
                }
                else
                {
                    //Error en fecth: Queque id  not declared:
                    throw new Exception();
                }
            }

            return queueData;
		}

        public int DataCount(uint queueID)
        {
            int dataConunt = 0;

            lock (_lock)
            {
                // An unknown id gives 0 rather than an exception.
                if (_queueList.ContainsKey(queueID))
                {
                    dataConunt = _queueList[queueID].DataCount();
                }
            } 
            return dataConunt;
        }

        public bool ContainsQueue(uint queueID)
        {
            return _queueList.ContainsKey(queueID);
        }

        internal void SetSolderingAssistantData(bool isSoldering, bool isCalibrating, int tenthsOfSecondSoldering, Port port)
        {
            lock (_lock)
            {
                // Forwards to every queue; queue types that do not use assistant data ignore it.
                foreach (KeyValuePair<uint, ContinuousModeQueue> queueData in _queueList)
                {
                    queueData.Value.SetSolderingAssistantData(isSoldering, isCalibrating, tenthsOfSecondSoldering, port);
                }
            }
        }
    }
}
