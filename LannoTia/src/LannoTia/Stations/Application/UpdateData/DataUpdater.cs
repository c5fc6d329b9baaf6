/*
 * Runs a polling loop, one pass per second, that asks a station for fresh data in tiers of falling
 * frequency; each tier calls abstract Update methods that a station-specific subclass fills with
 * read requests. A subclass assigns the shared fields and starts UpdateDataProcess on a background
 * task; Dispose ends it. The first pass runs every tier and then UpdateProfiles before marking the
 * data initialized. After that, the three slower tiers wait while too many messages are pending to
 * send.
 */
namespace LannoTia.Stations.Application.UpdateData
{
    using System.Threading;
    using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
    using LannoTia.Stations.Domain.Station;
    using LannoTia.Stations.Domain.Ports;
    using LannoTia.Stations.Domain.Frames;

    /// <summary>
    /// Cada estación tiene únicamente metodos propios de actualización de datos.
    /// </summary>
    internal abstract class DataUpdater
    {
        internal delegate void SyncProfilesEventHandler();

        /// <summary>
        /// One tick. The tier constants below count ticks, so the high tier runs about every 10 s,
        /// the moderate one every 30 s and the low one every 60 s, plus the time the calls
        /// themselves take.
        /// </summary>
        protected const int TIME_UPDATE_DATA_MILISECONDS = 1000;

        protected const int EXTREME_TICKS_TO_UPDATE_DATA = 1;
        protected const int VERY_HIGH_TICKS_TO_UPDATE_DATA = 2;
        protected const int HIGH_TICKS_TO_UPDATE_DATA = 10;
        protected const int MODERATE_TICKS_TO_UPDATE_DATA = 30;
        protected const int LOW_TICKS_TO_UPDATE_DATA = 60;

        /// <summary>
        /// The slower the tier, the smaller the backlog it tolerates: with 40 messages pending, the
        /// high and moderate tiers keep counting down but the low tier waits.
        /// </summary>
        protected const int MAX_HIGH_MESSAGES_PENDING_TO_SEND = 70;
        protected const int MAX_MODERATE_MESSAGES_PENDING_TO_SEND = 50;
        protected const int MAX_LOW_MESSAGES_PENDING_TO_SEND = 30;

        public bool IsDataInitialized { get; private set; } = false;
        /// <summary>
        /// Checked once per pass, so clearing it stops the loop only after the current pass and its
        /// sleep finish.
        /// </summary>
        protected bool _threadUpdateDataAlive = true;

        /// <summary>
        /// All start at zero, so the first decrement gives -1 and every tier fires on the first
        /// pass before being reset to its tick constant.
        /// </summary>
        protected int _contUpdateDataExtreme;
        protected int _contUpdateDataVeryHigh;
        protected int _contUpdateDataHigh;
        protected int _contUpdateDataModerate;
        protected int _contUpdateDataLow;

        protected StationCom _station_Com;
        protected StationData _stationData;
        protected PortData[] _portData;
        /// <summary>
        /// Kept as a protected field behind custom accessors so subclasses can raise the event,
        /// which a field-like event allows only inside its declaring class.
        /// </summary>
        protected SyncProfilesEventHandler SyncProfilesEvent;

        internal event SyncProfilesEventHandler SyncProfiles
        {
            add { SyncProfilesEvent += value; }
            remove { SyncProfilesEvent -= value; }
        }

        internal void Dispose()
        {
            _threadUpdateDataAlive = false;
        }

        protected void UpdateDataProcess()
        {
            while (_threadUpdateDataAlive)
            {
                _contUpdateDataExtreme--;
                if (_contUpdateDataExtreme <= 0)
				{
					UpdatePortInfo();
					_contUpdateDataExtreme = EXTREME_TICKS_TO_UPDATE_DATA;
				}

                _contUpdateDataVeryHigh--;
                if (_contUpdateDataVeryHigh <= 0)
				{
                    UpdateAllSelectedTemperature();
                    UpdateAllPeripheralStatus();
					_contUpdateDataVeryHigh = VERY_HIGH_TICKS_TO_UPDATE_DATA;
				}

				// Before initialization the short-circuit skips the backlog check. Over the limit
				// the counter is not decremented, so the tier pauses and resumes from where it
				// left off.
				if (!IsDataInitialized || (_station_Com.CountMessagesPendingToSend() < MAX_HIGH_MESSAGES_PENDING_TO_SEND))
				{
					_contUpdateDataHigh--;
					if (_contUpdateDataHigh <= 0)
					{
                        UpdateStationStatus();
						UpdatePortStatus();
                        UpdateAllPeripheralConfiguration();
						_contUpdateDataHigh = HIGH_TICKS_TO_UPDATE_DATA;
					}
				}

				if (!IsDataInitialized || (_station_Com.CountMessagesPendingToSend() < MAX_MODERATE_MESSAGES_PENDING_TO_SEND))
				{
					_contUpdateDataModerate--;
					if (_contUpdateDataModerate <= 0)
					{
                        UpdateStationParam();
                        UpdateAllToolParam();
                        UpdateMicros();
						_contUpdateDataModerate = MODERATE_TICKS_TO_UPDATE_DATA;
					}
				}

				if (!IsDataInitialized || (_station_Com.CountMessagesPendingToSend() < MAX_LOW_MESSAGES_PENDING_TO_SEND))
				{
					_contUpdateDataLow--;
					if (_contUpdateDataLow <= 0)
					{
                        UpdateCounters();
						_contUpdateDataLow = LOW_TICKS_TO_UPDATE_DATA;
					}
				}

                if (!IsDataInitialized)
                {
                    UpdateProfiles();

                    IsDataInitialized = true;
                }

                Thread.Sleep(TIME_UPDATE_DATA_MILISECONDS);
            }
        }

        public abstract void UpdatePortInfo();
        public abstract void UpdatePortStatus();
        public abstract void UpdateAllSelectedTemperature();
        public abstract void UpdateStationStatus();
        public abstract void UpdateStationParam();
        public abstract void UpdateProfiles();
        public abstract void UpdateAllToolParam();
        public abstract void UpdateToolParam(int i);
        public abstract void UpdateAllPeripheralStatus();
        public abstract void UpdateAllPeripheralConfiguration();
        public abstract void UpdateMicros();
        public abstract void UpdateCounters();
    }
}
