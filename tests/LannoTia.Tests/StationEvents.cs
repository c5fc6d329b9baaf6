using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LannoTia.Stations.Domain.Events;

namespace LannoTia.Tests
{
    /// <summary>Collects the station events of one station (or of all) as (topic, value) pairs.</summary>
    internal sealed class StationEvents : IObserver<StationEvent>
    {
        private readonly string _stationId;
        private readonly List<(string topic, object value, StationEvent e)> _events = new();

        public StationEvents(string stationId = null) { _stationId = stationId; }

        public void OnNext(StationEvent value)
        {
            if (_stationId != null && value.StationId != _stationId) return;
            lock (_events)
            {
                foreach (var (topic, payload) in value.Events.ToList())
                    _events.Add((topic, payload, new StationEvent { StationId = value.StationId, StationPort = value.StationPort, StationTool = value.StationTool }));
                Monitor.PulseAll(_events);
            }
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }

        /// <summary>
        /// Takes the first event with this topic (and, if given, for this station) that has come or
        /// comes within the time-out; other events stay for later calls. Null when none comes.
        /// </summary>
        public (string topic, object value, StationEvent e)? WaitFor(string topic, int timeoutMs = 3000, string stationId = null)
        {
            var until = DateTime.Now.AddMilliseconds(timeoutMs);
            lock (_events)
            {
                while (true)
                {
                    int i = _events.FindIndex(x => x.topic == topic && (stationId == null || x.e.StationId == stationId));
                    if (i >= 0)
                    {
                        var item = _events[i];
                        _events.RemoveAt(i);
                        return item;
                    }
                    var left = until - DateTime.Now;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(_events, left))
                        return null;
                }
            }
        }
    }
}
