/*
 * Keeps a sliding window of the most recent samples, each pairing a power value passed through a
 * Filter with the temperature as given. Adding beyond the capacity drops the oldest entry, so
 * indexing from zero runs from oldest to newest.
 */
using System.Collections.Generic;
using PelviTo.Helpers;

namespace PelviTo.DetectSoldering
{
    public class FilteredDataQueue
    {
        public struct SolderingData { public double Power, Temperature; }

        private readonly int NUM_SAMPLES;
        private readonly List<SolderingData> _queueData;
        private readonly Filter _filterPower;
        public SolderingData this[int index] { get => _queueData[index]; }

        public FilteredDataQueue(int numSamples, int filterPower)
        {
            NUM_SAMPLES = numSamples;
            _queueData = new List<SolderingData>();
            _filterPower = new Filter(filterPower);
        }

        public void Clear() => _queueData.Clear();

        public void Add(int power, int temperature)
        {
            // Power is stored as whatever the filter's Add returns, while temperature is stored
            // unchanged.
            _queueData.Add(new SolderingData { Power = _filterPower.Add(power), Temperature = temperature });
            // With numSamples 3, the fourth Add leaves four items, and removing index 0 brings the
            // count back to 3.
            if (_queueData.Count > NUM_SAMPLES)
                _queueData.RemoveAt(0);
        }

        /// <summary>
        /// GetRange builds a new list, so changes to it do not alter the queue.
        /// </summary>
        public List<SolderingData> ToList() => _queueData.GetRange(0, _queueData.Count);
        
        public int Count => _queueData.Count;
        public bool IsFull() => Count == NUM_SAMPLES;
        public void RemoveRange(int index, int count) => _queueData.RemoveRange(index,count);
    }
}
