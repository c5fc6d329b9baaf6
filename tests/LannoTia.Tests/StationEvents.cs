using System;
using System.Collections.Concurrent;
using System.Linq;
using LannoTia.Stations.Domain.Events;

namespace LannoTia.Tests
{
    /// <summary>Collects the station events of one station as (topic, value) pairs.</summary>
    internal sealed class StationEvents : IObserver<StationEvent>
    {
        private readonly string _stationId;
        private readonly BlockingCollection<(string topic, object value, StationEvent e)> _events = new();

        public StationEvents(string stationId = null) { _stationId = stationId; }

        public void OnNext(StationEvent value)
        {
            if (_stationId != null && value.StationId != _stationId) return;
            foreach (var (topic, payload) in value.Events.ToList())
                _events.Add((topic, payload, value));
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }

        /// <summary>The first event with this topic within the time-out, or null.</summary>
        public (string topic, object value, StationEvent e)? WaitFor(string topic, int timeoutMs = 3000)
        {
            var until = DateTime.Now.AddMilliseconds(timeoutMs);
            while (DateTime.Now < until)
            {
                if (_events.TryTake(out var item, 50) && item.topic == topic)
                    return item;
            }
            return null;
        }
    }
}
