using LannoTia.Stations.Domain.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTia.Shared.PubSub
{
    /// <summary>
    /// Observer list for station events. Send hands each event to the observers subscribed at
    /// that moment, on a background task, so a slow observer never blocks the sender.
    /// </summary>
    internal class StationEventObservable : IObservable<StationEvent>
    {
        private readonly List<IObserver<StationEvent>> _observers = new List<IObserver<StationEvent>>();
        private readonly object _lockObservers = new object();

        public IDisposable Subscribe(IObserver<StationEvent> observer)
        {
            lock (_lockObservers)
            {
                // Subscribing the same observer twice keeps a single entry.
                if (!_observers.Contains(observer)) { _observers.Add(observer); }
                return new Unsubscriber(this, observer);
            }
        }

        /// <summary>
        /// Senders reuse one event for several topics, clearing it in between, so the observers get
        /// a copy taken now.
        /// </summary>
        public void Send(StationEvent value)
        {
            IObserver<StationEvent>[] observers;
            lock (_lockObservers)
            {
                observers = _observers.ToArray();
            }
            var copy = new StationEvent
            {
                StationControllerId = value.StationControllerId,
                StationId = value.StationId,
                StationExtTc = value.StationExtTc,
                StationPort = value.StationPort,
                StationTool = value.StationTool,
                StationLevel = value.StationLevel
            };
            copy.Events.AddRange(value.Events);
            Task.Run(() =>
            {
                foreach (var observer in observers)
                {
                    observer.OnNext(copy);
                }
            });
        }

        private class Unsubscriber : IDisposable
        {
            private readonly StationEventObservable _observable;
            private readonly IObserver<StationEvent> _observer;

            public Unsubscriber(StationEventObservable observable, IObserver<StationEvent> observer)
            {
                _observable = observable;
                _observer = observer;
            }

            public void Dispose()
            {
                lock (_observable._lockObservers)
                {
                    _observable._observers.Remove(_observer);
                }
            }
        }
    }
}
