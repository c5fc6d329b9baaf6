/*
 * Refreshes a station of this type through SendFrame02_PH. Per-port reads loop over m_PortData
 * with the index cast to Port, while another group of reads loops over byte indices 0 to 3
 * whatever the port count. The constructor sets the inherited fields and starts UpdateDataProcess
 * on a thread-pool task. The Robot and PartialCounters feature flags gate their reads.
 */
using System.Threading.Tasks;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using EvsaTix.Station;
using StationsMILEVIA.Frames;

namespace StationsMILEVIA
{
	class UpdateData_PH : UpdateData
    {    
		SendFrame02_PH m_sendFrame;

        public UpdateData_PH(Station_Com station_Com, SendFrame02_PH sendFrame, StationData stationData, PortData[] portData)
		{
            m_sendFrame = sendFrame;
            m_StationData = stationData;
            m_PortData = portData;
            _station_Com = station_Com;
            Task.Run(() => UpdateDataProcess());
        }

        public override void UpdatePortInfo()
        {
            for (var i = 0; i <= m_PortData.Length - 1; i++)
                m_sendFrame.ReadInfoPort((Port)i);

            // This loop has a fixed count of four and passes a byte rather than a Port, so it does
            // not follow m_PortData.Length. A one-port station still gets four requests here.
            for (byte j = 0; j < 4; j++)
				m_sendFrame.ReadExternalAirTemp(j);
        }

        public override void UpdatePortStatus() {}
        public override void UpdateAllSelectedTemperature() {}
        
        public override void UpdateStationStatus()
        {
            m_sendFrame.ReadStationError();

			// Uses the same fixed count of four as UpdatePortInfo and runs after the station error
			// read.
			for(byte i = 0; i < 4; i++)
				m_sendFrame.ReadTCChannelWarning(i);
        }

        public override void UpdateStationParam()
        {
            m_sendFrame.ReadDeviceName();
            m_sendFrame.ReadDevicePIN();
            m_sendFrame.ReadMaxMinPower();
            m_sendFrame.ReadMaxMinTemp();
            m_sendFrame.ReadPINEnabled();
            m_sendFrame.ReadBeep();
            m_sendFrame.ReadConnectStatus();
			
			// The four indices each get ReadExternalTCMode and then ReadSelectTemp, interleaved,
			// which makes eight requests.
			for(byte i = 0; i < 4; i++)
            {
				m_sendFrame.ReadExternalTCMode(i);
				m_sendFrame.ReadSelectTemp(i);
            }
			
            if(m_StationData.Info.Features.Robot)
            {
                m_sendFrame.ReadRobotConfiguration();
                m_sendFrame.ReadRobotStatus();
            }

            // Profile reads come last and are sent whatever the feature flags say.
            m_sendFrame.ReadProfile();
            m_sendFrame.ReadProfileSettings();
            m_sendFrame.ReadProfileTeach();
        }

        public override void UpdateProfiles() {}
        
        public override void UpdateAllToolParam()
        {
            // Five reads per port. UpdateToolParam sends nothing for this station type, so this is
            // its only tool refresh.
            for (var i = 0; i <= m_PortData.Length - 1; i++)
            {
                m_sendFrame.ReadWorkMode((Port)i);
                m_sendFrame.ReadHeaterStatus((Port)i);
                m_sendFrame.ReadTimeToStop((Port)i);
                m_sendFrame.ReadSelectPower((Port)i);
                m_sendFrame.ReadActiveZones((Port)i);                
            }
        }

        public override void UpdateToolParam(int i) {}
        public override void UpdateAllPeripheralStatus() {}
        public override void UpdateAllPeripheralConfiguration() {}

		public override void UpdateMicros()
		{
			m_sendFrame.ReadDeviceVersions();
		}

        public override void UpdateCounters()
		{
			// Three Total reads per port, plus three Partial reads when PartialCounters is set.
			for (var i = 0; i <= m_PortData.Length - 1; i++)
            {
            	m_sendFrame.ReadPlugTime((Port)i, CountersData.CounterTypes.Total);
            	m_sendFrame.ReadWorkTime((Port)i, CountersData.CounterTypes.Total);
            	m_sendFrame.ReadWorkCycles((Port)i, CountersData.CounterTypes.Total);

            	if(m_StationData.Info.Features.PartialCounters)
            	{
            		m_sendFrame.ReadPlugTime((Port)i, CountersData.CounterTypes.Partial);
            		m_sendFrame.ReadWorkTime((Port)i, CountersData.CounterTypes.Partial);
            		m_sendFrame.ReadWorkCycles((Port)i, CountersData.CounterTypes.Partial);
            	}
            }
        }
	}
}
