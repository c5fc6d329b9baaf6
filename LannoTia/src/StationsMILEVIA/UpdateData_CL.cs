/*
 * Refreshes one station type by mapping the UpdateData refresh hooks onto read requests sent
 * through a SendFrame02_CL sender. The constructor stores the sender, the station and port data
 * and the connection, then starts UpdateDataProcess on a thread-pool task that shares those
 * inherited fields with the overrides. Several hooks send no request for this station type.
 */
using System.Threading.Tasks;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using EvsaTix.Station;
using StationsMILEVIA.Frames;

namespace StationsMILEVIA
{
	class UpdateData_CL : UpdateData
    {    
		SendFrame02_CL m_sendFrame;

        public UpdateData_CL(Station_Com station_Com, SendFrame02_CL sendFrame, StationData stationData, PortData[] portData)
		{
            m_sendFrame = sendFrame;
            m_StationData = stationData;
            m_PortData = portData;
            _station_Com = station_Com;
            // Started last because the task runs alongside the rest of construction; moving this
            // above the assignments could let it read fields that are not yet set.
            Task.Run(() => UpdateDataProcess());
        }

        public override void UpdatePortInfo()
        {
            m_sendFrame.ReadCleanerMode();
            m_sendFrame.ReadMotorsState();
            m_sendFrame.ReadDoorsState();
		}

        public override void UpdatePortStatus() {}
        public override void UpdateAllSelectedTemperature() {}
        public override void UpdateStationStatus() {}

        public override void UpdateStationParam()
        {
            m_sendFrame.ReadConnectStatus();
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
			
			// Total counters are requested on every call, Partial ones only when the station
			// reports the PartialCounters feature, so a station without it gets a single request
			// here.
			if(m_StationData.Info.Features.PartialCounters)
				m_sendFrame.ReadCounters(CountersData.CounterTypes.Partial);
        }
	}
}
