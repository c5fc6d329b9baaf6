/*
 * Process-wide publisher of station events. GetInstance returns the single instance built by the
 * static initializer. Subscribe and Send both forward to one StationEventObservable, so each event
 * sent through it reaches the observers subscribed through GetInstance.
 */
using LannoTia.Shared.App.Domain;
using LannoTia.Shared.PubSub;
using LannoTia.Stations.Domain.Events;
using System;

namespace LannoTia.Stations.Application.Events
{ 
    /// <summary>
    /// Class that notifies to active consumers
    /// </summary>
    internal class StationMessageMonitor: IObservable<StationEvent>
    {
        private static readonly StationMessageMonitor _instance = new StationMessageMonitor();

        private readonly StationEventObservable _stationEventObservable;

        private StationMessageMonitor() { _stationEventObservable = new StationEventObservable(); }
        public static StationMessageMonitor GetInstance() { return _instance; }

        public IDisposable Subscribe(IObserver<StationEvent> observer)
        {
            return _stationEventObservable.Subscribe(observer);
        }
        public void Send(StationEvent value)
        {
            _stationEventObservable.Send(value);
        }
    }
}
