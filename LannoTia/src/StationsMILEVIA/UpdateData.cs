/*
 * Runs a polling loop that spreads station data refreshes over priority tiers of one-second
 * passes, and calls abstract methods that a subclass implements for each refresh. Each tier keeps
 * its own countdown. The three lower tiers are postponed while the station's outgoing queue is
 * long, except before the first full pass. The first pass runs every tier, then loads profiles and
 * raises InitiallyDataEnqueued. Dispose stops the loop after its current pass.
 */
using System.Threading;

using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;

using EvsaTix.Station;

namespace StationsMILEVIA
{
	internal abstract class UpdateData
	{
		/// <summary>
		/// Length of one loop pass. The tick counts below are in passes, so the low tier fires
		/// about every 60 seconds.
		/// </summary>
		protected const int TIME_UPDATE_DATA_MILISECONDS = 1000;
		protected const int EXTREME_TICKS_TO_UPDATE_DATA = 1;
		protected const int VERY_HIGH_TICKS_TO_UPDATE_DATA = 2;
		protected const int HIGH_TICKS_TO_UPDATE_DATA = 5;
		protected const int MODERATE_TICKS_TO_UPDATE_DATA = 15;
		protected const int LOW_TICKS_TO_UPDATE_DATA = 60;

		/// <summary>
		/// A tier is postponed once pending messages reach its limit. The least urgent tier stops
		/// first, at 30, and the high tier stops last, at 70.
		/// </summary>
		protected const int MAX_HIGH_MESSAGES_PENDING_TO_SEND = 70;
		protected const int MAX_MODERATE_MESSAGES_PENDING_TO_SEND = 50;
		protected const int MAX_LOW_MESSAGES_PENDING_TO_SEND = 30;

		/// <summary>
		/// The countdowns start at zero, so the first pass takes each one to -1 and every tier runs
		/// at once.
		/// </summary>
		protected int m_ContUpdateDataExtreme;
		protected int m_ContUpdateDataVeryHigh;
		protected int m_ContUpdateDataHigh;
		protected int m_ContUpdateDataModerate;
		protected int m_ContUpdateDataLow;

		protected bool m_IsDataInitialized;

		/// <summary>
		/// Cleared by Dispose. The loop only checks it at the top of a pass, so it exits after
		/// finishing the current pass and its sleep.
		/// </summary>
		protected bool m_ThreadUpdateDataAlive = true;

		protected Station_Com _station_Com;

		protected StationData m_StationData;
		protected PortData[] m_PortData;

		#region INITIAL_EVENTS

		internal delegate void InitiallyDataEnqueuedEventHandler();
		protected InitiallyDataEnqueuedEventHandler InitiallyDataEnqueuedEvent;
		internal event InitiallyDataEnqueuedEventHandler InitiallyDataEnqueued
		{
			add { InitiallyDataEnqueuedEvent += value; }
			remove { InitiallyDataEnqueuedEvent -= value; }
		}

		internal delegate void SyncProfilesEventHandler();
		protected SyncProfilesEventHandler SyncProfilesEvent;
		internal event SyncProfilesEventHandler SyncProfiles
		{
			add { SyncProfilesEvent += value; }
			remove { SyncProfilesEvent -= value; }
		}

		#endregion INITIAL_EVENTS

		internal void Dispose()
		{
			m_ThreadUpdateDataAlive = false;
		}

		protected void UpdateDataProcess()
		{
			while(m_ThreadUpdateDataAlive)
			{
				m_ContUpdateDataExtreme--;
				if(m_ContUpdateDataExtreme <= 0)
				{
					UpdatePortInfo();
					m_ContUpdateDataExtreme = EXTREME_TICKS_TO_UPDATE_DATA;
				}

				m_ContUpdateDataVeryHigh--;
				if(m_ContUpdateDataVeryHigh <= 0)
				{
					UpdateAllSelectedTemperature();
					UpdateAllPeripheralStatus();
					m_ContUpdateDataVeryHigh = VERY_HIGH_TICKS_TO_UPDATE_DATA;
				}

				// Before initialization the queue length is ignored, so the full first data set is
				// always queued. After that, a long queue freezes the countdown instead of
				// decrementing it: a countdown at 3 with 80 messages pending stays at 3 until the
				// queue drops below 70.
				if(!m_IsDataInitialized || _station_Com.CountMessagesPendingToSend() < MAX_HIGH_MESSAGES_PENDING_TO_SEND)
				{
					m_ContUpdateDataHigh--;
					if(m_ContUpdateDataHigh <= 0)
					{
						UpdateStationStatus();
						UpdatePortStatus();
						UpdateAllPeripheralConfiguration();
						m_ContUpdateDataHigh = HIGH_TICKS_TO_UPDATE_DATA;
					}
				}

				if(!m_IsDataInitialized || _station_Com.CountMessagesPendingToSend() < MAX_MODERATE_MESSAGES_PENDING_TO_SEND)
				{
					m_ContUpdateDataModerate--;
					if(m_ContUpdateDataModerate <= 0)
					{
						UpdateStationParam();
						UpdateAllToolParam();
						UpdateMicros();
						m_ContUpdateDataModerate = MODERATE_TICKS_TO_UPDATE_DATA;
					}
				}

				if(!m_IsDataInitialized || _station_Com.CountMessagesPendingToSend() < MAX_LOW_MESSAGES_PENDING_TO_SEND)
				{
					m_ContUpdateDataLow--;
					if(m_ContUpdateDataLow <= 0)
					{
						UpdateCounters();
						m_ContUpdateDataLow = LOW_TICKS_TO_UPDATE_DATA;
					}
				}

				// Profiles load only once, after the first pass's tiers. The flag is set before
				// the event is raised, so every later pass applies the queue limits.
				if(!m_IsDataInitialized)
				{
					UpdateProfiles();
					m_IsDataInitialized = true;

					if(InitiallyDataEnqueuedEvent != null)
						InitiallyDataEnqueuedEvent();
				}

				Thread.Sleep(TIME_UPDATE_DATA_MILISECONDS);
			}
		}

		/// <summary>
		/// Called on every pass. The subclass decides what each refresh sends.
		/// </summary>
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
