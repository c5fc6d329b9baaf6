/*
 * Refreshes a station of this type through SendFrame02_HA, sending per-port reads in loops over
 * m_PortData and station-wide reads as single requests. The constructor fills the inherited
 * fields, then starts UpdateDataProcess on a thread-pool task. Feature flags in
 * m_StationData.Info.Features (Robot, TempLevels, PartialCounters) gate the matching requests.
 * UpdateAllToolParam fans out to UpdateToolParam once per port.
 */
using System;
using System.Threading.Tasks;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using EvsaTix.Station;
using StationsMILEVIA.Frames;

namespace StationsMILEVIA
{
	class UpdateData_HA : UpdateData
    {    
		SendFrame02_HA m_sendFrame;

        public UpdateData_HA(Station_Com station_Com, SendFrame02_HA sendFrame, StationData stationData, PortData[] portData)
		{
            m_sendFrame = sendFrame;
            m_StationData = stationData;
            m_PortData = portData;
            _station_Com = station_Com;
            Task.Run(() => UpdateDataProcess());
        }

        public override void UpdatePortInfo()
        {
            // The loop index is cast straight to Port, so array position j is treated as Port
            // value j.
            for(int j = 0; j <= m_PortData.Length-1; j++)
            {
                m_sendFrame.ReadInfoPort((Port)j);
                m_sendFrame.ReadExternalAirTemp((Port)j);
            }
		}

        public override void UpdatePortStatus() {}

        public override void UpdateAllSelectedTemperature()
        {
            for(int j = 0; j <= m_PortData.Length-1; j++)
            {
				m_sendFrame.ReadSelectTemp((Port)j);
				m_sendFrame.ReadSelectFlow((Port)j);
				m_sendFrame.ReadSelectExternalTemp((Port)j);
            }
		}

        public override void UpdateStationStatus()
        {
            m_sendFrame.ReadStationError();
        }

        public override void UpdateStationParam()
        {
            m_sendFrame.ReadDeviceName();
            m_sendFrame.ReadDevicePIN();
            m_sendFrame.ReadMaxMinTemp();
            m_sendFrame.ReadMaxMinFlow();
            m_sendFrame.ReadMaxMinExternalTemp();
            m_sendFrame.ReadPINEnabled();
            m_sendFrame.ReadSelectedFile();
            m_sendFrame.ReadTempUnit();
            m_sendFrame.ReadBeep();
            m_sendFrame.ReadConnectStatus();

            // Robot reads are appended last and are skipped when the station lacks the Robot
            // feature.
            UpdateRobot();
        }
        
        private void UpdateRobot()
        {
            if(m_StationData.Info.Features.Robot)
            {
                m_sendFrame.ReadRobotConfiguration();
                m_sendFrame.ReadRobotStatus();
            }
        }
        
        public override void UpdateProfiles() {}

        public override void UpdateAllToolParam()
        {
            // Calls UpdateToolParam for every index from 0 to Length-1, so each call stays within
            // the array.
            for(int j = 0; j <= m_PortData.Length-1; j++)
                UpdateToolParam(Convert.ToInt32(j));
        }

        /// <summary>
        /// i must be a valid index into m_PortData. There is no range check here, so an
        /// out-of-range value throws from the array indexer before any request is sent.
        /// </summary>
        public override void UpdateToolParam(int i)
        {	
			foreach (var settings in m_PortData[i].ToolSettings)
			{
				// Internal tool entries get no per-tool reads. Every other tool gets four reads,
				// or five when TempLevels adds ReadLevelsTemps.
				if (settings.Tool == Tool.Internal)
					continue;
				
				if (m_StationData.Info.Features.TempLevels)
					m_sendFrame.ReadLevelsTemps((Port)i, settings.Tool);
			
				m_sendFrame.ReadAjustTemp((Port)i, settings.Tool);
				m_sendFrame.ReadTimeToStop((Port)i, settings.Tool);
				m_sendFrame.ReadExternalTCMode((Port)i, settings.Tool);
				m_sendFrame.ReadStartMode((Port)i, settings.Tool);
			}
			
			// Sent once per port after the tool loop, even when every tool entry was Internal.
			m_sendFrame.ReadProfileMode((Port)i);
		}

        public override void UpdateAllPeripheralStatus() {}
        public override void UpdateAllPeripheralConfiguration() {}

		public override void UpdateMicros()
		{
			m_sendFrame.ReadDeviceVersions();
		}

        public override void UpdateCounters()
		{
            // Each port gets four Total reads, plus four Partial reads with PartialCounters. Two
            // ports with the feature give 16 requests.
            for (var i = 0; i <= m_PortData.Length - 1; i++)
            {
                m_sendFrame.ReadPlugTime((Port)i, CountersData.CounterTypes.Total);
                m_sendFrame.ReadWorkTime((Port)i, CountersData.CounterTypes.Total);
                m_sendFrame.ReadWorkCycles((Port)i, CountersData.CounterTypes.Total);
                m_sendFrame.ReadSuctionCycles((Port)i, CountersData.CounterTypes.Total);

                if (m_StationData.Info.Features.PartialCounters)
                {
                    m_sendFrame.ReadPlugTime((Port)i, CountersData.CounterTypes.Partial);
                    m_sendFrame.ReadWorkTime((Port)i, CountersData.CounterTypes.Partial);
                    m_sendFrame.ReadWorkCycles((Port)i, CountersData.CounterTypes.Partial);
                    m_sendFrame.ReadSuctionCycles((Port)i, CountersData.CounterTypes.Partial);
                }
            }
        }
	}
}
