using LannoTia.Stations.Domain.Events;
using System;
using System.Collections.Generic;

namespace LannoTia.Shared.PubSub
{
    /// <summary>
    /// Observer list for station events. Send hands each event to the observers subscribed at
    /// that moment.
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
        /// Delivers on the sender's thread, before Send returns: a sender may clear and reuse the
        /// event afterwards.
        /// </summary>
        public void Send(StationEvent value)
        {
            IObserver<StationEvent>[] observers;
            lock (_lockObservers)
            {
                observers = _observers.ToArray();
            }
            foreach (var observer in observers)
            {
                // An observer's failure stays with it, as it did when events went out on tasks;
                // the sender is often a station's receive path.
                try { observer.OnNext(value); }
                catch (Exception) { }
            }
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
