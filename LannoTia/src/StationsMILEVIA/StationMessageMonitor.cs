/*
 * Process-wide singleton that broadcasts topic-style status strings to IObserver<string>
 * subscribers. Subscribe adds an observer at most once and returns an Unsubscriber that removes it
 * under the same lock. StationMessage copies the list under the lock and calls OnNext on a
 * thread-pool task, so senders do not block, and separate messages may arrive out of order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace StationsMILEVIA
{
    internal class StationMessageMonitor : IObservable<string>
    {
        private static StationMessageMonitor _instance = new StationMessageMonitor();
        private readonly List<IObserver<string>> _observers;
        /// <summary>
        /// Static so the nested Unsubscriber can lock on it; it guards every access to _observers.
        /// </summary>
        private static readonly object _lockObservers = new object();

        private StationMessageMonitor()
        {
            _observers = new List<IObserver<string>>();
        }

        public static StationMessageMonitor GetInstance()
        {
            return _instance;
        }

        public IDisposable Subscribe(IObserver<string> observer)
        {
            lock(_lockObservers)
            {
                // A repeated subscription is not added again but still gets its own Unsubscriber;
                // disposing either one removes the single entry.
                if (!_observers.Contains(observer)) { _observers.Add(observer); }
                return new Unsubscriber(_observers, observer);
            }
        }

        public void StationMessage(string value)
        {
            lock (_lockObservers)
            {
                // Observers added or removed after this copy do not affect this message, and
                // OnNext runs outside the lock.
                var observers = _observers.ToArray();
                Task.Run(() =>
                {
                    // Propaga la notificación
                    foreach (var observer in observers)
                    {
                        observer.OnNext(value);
                    }
                });
            }
        }

        private class Unsubscriber : IDisposable
        {
            private readonly List<IObserver<string>> _observers;
            private readonly IObserver<string> _observer;

            public Unsubscriber(List<IObserver<string>> observers, IObserver<string> observer)
            {
                this._observers = observers;
                this._observer = observer;
            }

            public void Dispose()
            {
                lock (_lockObservers)
                {
                    // The Contains check makes disposing twice harmless.
                    if (_observer != null && _observers.Contains(_observer))
                        _observers.Remove(_observer);
                }
            }
        }
    }
}
