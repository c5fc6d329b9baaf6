/*
 * Refreshes a station of this type through SendFrame02_FE read requests, one override per
 * UpdateData hook. The constructor fills the inherited fields and then starts UpdateDataProcess on
 * a thread-pool task. Port-level reads loop over m_PortData and cast each index to Port, while
 * station-level reads are single requests.
 */
using System.Threading.Tasks;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using EvsaTix.Station;
using StationsMILEVIA.Frames;

namespace StationsMILEVIA
{
	class UpdateData_FE : UpdateData
    {    
		SendFrame02_FE m_sendFrame;

        public UpdateData_FE(Station_Com station_Com, SendFrame02_FE sendFrame, StationData stationData, PortData[] portData)
		{
            m_sendFrame = sendFrame;
            m_StationData = stationData;
            m_PortData = portData;
            _station_Com = station_Com;
            Task.Run(() => UpdateDataProcess());
        }

        public override void UpdatePortInfo()
        {
            // Each port gets two ReadIntakeActivation requests, Tool first and then Intake. With
            // three ports this sends six requests before the single ReadContinuousSuction.
            for(int j = 0; j < m_PortData.Length; j++)
            {
				m_sendFrame.ReadIntakeActivation((Port)j, ToolStatus_FE.Tool);
				m_sendFrame.ReadIntakeActivation((Port)j, ToolStatus_FE.Intake);
            }

			m_sendFrame.ReadContinuousSuction();
		}

        public override void UpdatePortStatus() {}
        public override void UpdateAllSelectedTemperature() {}

        public override void UpdateStationStatus()
        {
            m_sendFrame.ReadStationError();
            m_sendFrame.ReadRobotStatus();
        }

        public override void UpdateStationParam()
        {
            m_sendFrame.ReadConnectStatus();
            m_sendFrame.ReadRobotConfiguration();
        }
        
        public override void UpdateProfiles() {}
        public override void UpdateAllToolParam() {}
		public override void UpdateToolParam(int i) {}
		public override void UpdateAllPeripheralStatus() {}
		public override void UpdateAllPeripheralConfiguration() {}

		public override void UpdateMicros()
		{
			m_sendFrame.ReadDeviceVersions();
		}

        public override void UpdateCounters()
		{
			m_sendFrame.ReadCounters(CountersData.CounterTypes.Total);
			
			// Partial counters follow Total only when the PartialCounters feature flag is set.
			if(m_StationData.Info.Features.PartialCounters)
				m_sendFrame.ReadCounters(CountersData.CounterTypes.Partial);
        }
	}
}
