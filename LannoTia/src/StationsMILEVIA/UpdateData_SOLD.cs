/*
 * Refreshes a station of this type that speaks one of two command protocols. It holds one sender
 * per protocol and picks between them on each call by comparing m_CommandProtocol with Protocol_01
 * and Protocol_02; for any other value the dispatching overrides send nothing. Protocol_02
 * branches gate extra reads on flags in m_StationData.Info.Features such as QST, Profiles, Robot,
 * Ethernet, Cartridges, Assistant, Peripherals and PartialCounters. The constructor fills all
 * fields and then starts UpdateDataProcess on a thread-pool task.
 */
using System.Threading.Tasks;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using EvsaTix.Station;
using StationsMILEVIA.Frames;

namespace StationsMILEVIA
{
	class UpdateData_SOLD : UpdateData
    {    
    	SendFrame01_SOLD m_sendFrame_01;
    	SendFrame02_SOLD m_sendFrame_02;
    	/// <summary>
    	/// Chooses which sender each override uses. It is assigned in the constructor before the
    	/// background task starts.
    	/// </summary>
    	protected Station.Protocol m_CommandProtocol;

        public UpdateData_SOLD(Station_Com station_Com, SendFrame01_SOLD sendFrame_01, SendFrame02_SOLD sendFrame_02, Station.Protocol commandProtocol, StationData stationData, PortData[] portData)
		{
            m_sendFrame_01 = sendFrame_01;
    		m_sendFrame_02 = sendFrame_02;
    		m_CommandProtocol = commandProtocol;
            m_StationData = stationData;
            m_PortData = portData;
            _station_Com = station_Com;
            // Started after every field, m_CommandProtocol included, is assigned, because the
            // background task runs alongside construction.
            Task.Run(() => UpdateDataProcess());
        }

        public override void UpdatePortInfo()
        {
            // Protocol_01 reads only the port info, while Protocol_02 also reads the delay time.
            // Two ports therefore cost two or four requests depending on the protocol.
            for(int i = 0; i < m_PortData.Length; i++)
            {
            	if(m_CommandProtocol == Station.Protocol.Protocol_01)
            	{
            		m_sendFrame_01.ReadInfoPort((Port)i);
            	}
            	else if(m_CommandProtocol == Station.Protocol.Protocol_02)
            	{
            		m_sendFrame_02.ReadInfoPort((Port)i);
					m_sendFrame_02.ReadDelayTime((Port)i);
            	}
            }
		}

        public override void UpdatePortStatus()
        {
            for(int i = 0; i < m_PortData.Length; i++)
            {
                // The protocol is checked inside the loop, once per port. QST gates ReadLockPort
                // in both branches, and only Protocol_02 also reads the selected file when
                // Profiles is set.
                if(m_CommandProtocol == Station.Protocol.Protocol_01)
            	{
            		m_sendFrame_01.ReadMOSTemp((Port)i);
            		
            		if(m_StationData.Info.Features.QST)
            			m_sendFrame_01.ReadLockPort((Port)i);
            	}
            	else if(m_CommandProtocol == Station.Protocol.Protocol_02)
            	{
            		m_sendFrame_02.ReadMOSTemp((Port)i);
            		
            		if(m_StationData.Info.Features.QST)
            			m_sendFrame_02.ReadLockPort((Port)i);
					if(m_StationData.Info.Features.Profiles)
						m_sendFrame_02.ReadSelectedFile((Port)i);
            	}
            }
        }

        public override void UpdateAllSelectedTemperature()
        {
            // Here the protocol is checked once outside the loop, and the chosen sender gets one
            // ReadSelectTemp per port.
            if(m_CommandProtocol == Station.Protocol.Protocol_01)
            {
				for(int i = 0; i < m_PortData.Length; i++)
            		m_sendFrame_01.ReadSelectTemp((Port)i);
            }
            else if(m_CommandProtocol == Station.Protocol.Protocol_02)
            {
				for(int i = 0; i < m_PortData.Length; i++)
            		m_sendFrame_02.ReadSelectTemp((Port)i);
			}
        }

        public override void UpdateStationStatus()
        {
            // Both protocols read the error and the trafo temperature, plus QST activation and
            // status when QST is set. Robot status is requested only under Protocol_02.
            if (m_CommandProtocol == Station.Protocol.Protocol_01)
            {
                m_sendFrame_01.ReadStationError();
                m_sendFrame_01.ReadTrafoTemp();

                if (m_StationData.Info.Features.QST)
                {
                    m_sendFrame_01.ReadQSTActivate();
                    m_sendFrame_01.ReadQSTStatus();
                }
            }
            else if (m_CommandProtocol == Station.Protocol.Protocol_02)
            {
				m_sendFrame_02.ReadStationError();
                m_sendFrame_02.ReadTrafoTemp();

                if (m_StationData.Info.Features.QST)
                {
                    m_sendFrame_02.ReadQSTActivate();
                    m_sendFrame_02.ReadQSTStatus();
                }
                
                if(m_StationData.Info.Features.Robot)
                    m_sendFrame_02.ReadRobotStatus();
            }
        }

        public override void UpdateStationParam()
        {
            // Protocol_01 reads a fixed set of thirteen parameters. Protocol_02 reads six, then
            // adds Ethernet and Robot configuration only when those features are present.
            if (m_CommandProtocol == Station.Protocol.Protocol_01)
            {
                m_sendFrame_01.ReadDeviceUID();
                m_sendFrame_01.ReadTempUnit();
                m_sendFrame_01.ReadN2Mode();
                m_sendFrame_01.ReadHelpText();
                m_sendFrame_01.ReadPowerLimit();
                m_sendFrame_01.ReadBeep();
                m_sendFrame_01.ReadTempErrorTrafo();
                m_sendFrame_01.ReadTempErrorMOS();
                m_sendFrame_01.ReadDeviceName();
                m_sendFrame_01.ReadDevicePIN();
                m_sendFrame_01.ReadMaxTemp();
                m_sendFrame_01.ReadMinTemp();
                m_sendFrame_01.ReadConnectStatus();
            }
            else if (m_CommandProtocol == Station.Protocol.Protocol_02)
            {
				m_sendFrame_02.ReadDeviceUID();
                m_sendFrame_02.ReadDeviceName();
                m_sendFrame_02.ReadDevicePIN();
                m_sendFrame_02.ReadMaxTemp();
                m_sendFrame_02.ReadMinTemp();
                m_sendFrame_02.ReadConnectStatus();
                
                if(m_StationData.Info.Features.Ethernet)
                    m_sendFrame_02.ReadEthernetConfiguration();
                if(m_StationData.Info.Features.Robot)
                    m_sendFrame_02.ReadRobotConfiguration();
            }
        }

         public override void UpdateProfiles()
         {
            // Without the Profiles feature nothing happens. Otherwise SyncProfilesEvent is raised,
            // and the null-conditional call does nothing when no handler is attached.
            if(!m_StationData.Info.Features.Profiles)
                return;

            SyncProfilesEvent?.Invoke();
         }

        public override void UpdateAllToolParam()
        {
            // Passes each index from 0 to Length-1, so the range guard in UpdateToolParam never
            // rejects these calls.
            for(int i = 0; i < m_PortData.Length; i++)
                UpdateToolParam(i);
        }

        public override void UpdateToolParam(int i)
        {	
			// Negative indices and indices past the last port return with no request, so callers
			// may pass any int.
			if(i >= m_PortData.Length || i < 0)
                return;
				
			if (m_CommandProtocol == Station.Protocol.Protocol_01)
			{
				foreach (var settings in m_PortData[i].ToolSettings)
				{
					// Internal tools are skipped. Each other tool gets nine Protocol_01 reads,
					// with the three level temperatures sent as separate requests.
					if (settings.Tool == Tool.Internal)
						continue;
					
					m_sendFrame_01.ReadFixTemp((Port)i, settings.Tool);
					m_sendFrame_01.ReadLevelTemp1((Port)i, settings.Tool);
					m_sendFrame_01.ReadLevelTemp2((Port)i, settings.Tool);
					m_sendFrame_01.ReadLevelTemp3((Port)i, settings.Tool);
					m_sendFrame_01.ReadSelectLevelTemp((Port)i, settings.Tool);
					m_sendFrame_01.ReadSleepDelay((Port)i, settings.Tool);
					m_sendFrame_01.ReadSleepTemp((Port)i, settings.Tool);
					m_sendFrame_01.ReadHiberDelay((Port)i, settings.Tool);
					m_sendFrame_01.ReadAjustTemp((Port)i, settings.Tool);
				}
			}
			else if (m_CommandProtocol == Station.Protocol.Protocol_02)
			{
				foreach (var settings in m_PortData[i].ToolSettings)
				{
					if (settings.Tool == Tool.Internal)
						continue;
					
					// Protocol_02 reads all level temperatures in one ReadLevelsTemps request,
					// then adds optional reads by feature flag. A tool with Cartridges, Assistant
					// and Profiles all set gets eight requests.
					m_sendFrame_02.ReadLevelsTemps((Port)i, settings.Tool);
					m_sendFrame_02.ReadSleepDelay((Port)i, settings.Tool);
					m_sendFrame_02.ReadSleepTemp((Port)i, settings.Tool);
					m_sendFrame_02.ReadHiberDelay((Port)i, settings.Tool);
					m_sendFrame_02.ReadAjustTemp((Port)i, settings.Tool);
					
					if(m_StationData.Info.Features.Cartridges)
						m_sendFrame_02.ReadCartridge((Port)i, settings.Tool);
					if(m_StationData.Info.Features.Assistant)
						m_sendFrame_02.ReadAssistantStatus((Port)i, settings.Tool);
					if(m_StationData.Info.Features.Profiles)
						m_sendFrame_02.ReadProfileMode((Port)i, settings.Tool);
				}
			}
		}

        public override void UpdateAllPeripheralStatus()
        {
            // Status is read only under Protocol_02. Under Protocol_01 the loop still runs over
            // Peripherals.Count but sends nothing. Peripheral indices are plain ints, not Port
            // values.
            if(m_StationData.Info.Features.Peripherals)
			{
				for(int i = 0; i < m_StationData.Peripherals.Count; i++)
				{
					if(m_CommandProtocol == Station.Protocol.Protocol_02)
						m_sendFrame_02.ReadPeripheralStatus(i);
				}
			}
        }

        public override void UpdateAllPeripheralConfiguration()
        {
            // Under Protocol_02 the count request goes out first, then one configuration read per
            // peripheral. The loop bound is the count currently held in m_StationData.Peripherals,
            // not anything from the ReadPeripheralCount call.
            if(m_StationData.Info.Features.Peripherals)
			{
				if(m_CommandProtocol == Station.Protocol.Protocol_02)
					m_sendFrame_02.ReadPeripheralCount();

				for(int i = 0; i < m_StationData.Peripherals.Count; i++)
				{
					if(m_CommandProtocol == Station.Protocol.Protocol_02)
						m_sendFrame_02.ReadPeripheralConfiguration(i);
				}
			}
        }

		public override void UpdateMicros()
		{
			if(m_CommandProtocol == Station.Protocol.Protocol_01)
			{
				// Protocol_01 asks for device versions only while the inherited
				// m_IsDataInitialized is false. Once it is set, this hook sends nothing.
				if(!m_IsDataInitialized)
					m_sendFrame_01.ReadDeviceVersions();
			}
			else if(m_CommandProtocol == Station.Protocol.Protocol_02)
			{
				// Protocol_02 sends both version requests on every call, in this order, with no
				// m_IsDataInitialized check.
				m_sendFrame_02.ReadDeviceVersions(127, true);
				m_sendFrame_02.ReadDeviceVersions(0, false);
			}
		}

        public override void UpdateCounters()
		{
			// Protocol_01 counters are station-wide: seven Total reads, plus seven Partial reads
			// with PartialCounters. Protocol_02 repeats the same seven kinds per port, so two
			// ports with PartialCounters set give 2 × 14 = 28 requests.
			if (m_CommandProtocol == Station.Protocol.Protocol_01)
			{
            	m_sendFrame_01.ReadPlugTime(CountersData.CounterTypes.Total);
				m_sendFrame_01.ReadWorkTime(CountersData.CounterTypes.Total);
				m_sendFrame_01.ReadSleepTime(CountersData.CounterTypes.Total);
				m_sendFrame_01.ReadHiberTime(CountersData.CounterTypes.Total);
				m_sendFrame_01.ReadIdleTime(CountersData.CounterTypes.Total);
            	m_sendFrame_01.ReadSleepCycles(CountersData.CounterTypes.Total);
				m_sendFrame_01.ReadDesoldCycles(CountersData.CounterTypes.Total);

				if(m_StationData.Info.Features.PartialCounters)
				{
					m_sendFrame_01.ReadPlugTime(CountersData.CounterTypes.Partial);
					m_sendFrame_01.ReadWorkTime(CountersData.CounterTypes.Partial);
					m_sendFrame_01.ReadSleepTime(CountersData.CounterTypes.Partial);
					m_sendFrame_01.ReadHiberTime(CountersData.CounterTypes.Partial);
					m_sendFrame_01.ReadIdleTime(CountersData.CounterTypes.Partial);
					m_sendFrame_01.ReadSleepCycles(CountersData.CounterTypes.Partial);
					m_sendFrame_01.ReadDesoldCycles(CountersData.CounterTypes.Partial);
				}
			}
			else if (m_CommandProtocol == Station.Protocol.Protocol_02)
			{
				for (var i = 0; i <= m_PortData.Length - 1; i++)
				{
					m_sendFrame_02.ReadPlugTime((Port)i, CountersData.CounterTypes.Total);
					m_sendFrame_02.ReadWorkTime((Port)i, CountersData.CounterTypes.Total);
					m_sendFrame_02.ReadSleepTime((Port)i, CountersData.CounterTypes.Total);
					m_sendFrame_02.ReadHiberTime((Port)i, CountersData.CounterTypes.Total);
					m_sendFrame_02.ReadIdleTime((Port)i, CountersData.CounterTypes.Total);
					m_sendFrame_02.ReadSleepCycles((Port)i, CountersData.CounterTypes.Total);
				    m_sendFrame_02.ReadDesoldCycles((Port)i, CountersData.CounterTypes.Total);

					if(m_StationData.Info.Features.PartialCounters)
					{
						m_sendFrame_02.ReadPlugTime((Port)i, CountersData.CounterTypes.Partial);
					    m_sendFrame_02.ReadWorkTime((Port)i, CountersData.CounterTypes.Partial);
					    m_sendFrame_02.ReadSleepTime((Port)i, CountersData.CounterTypes.Partial);
						m_sendFrame_02.ReadHiberTime((Port)i, CountersData.CounterTypes.Partial);
						m_sendFrame_02.ReadIdleTime((Port)i, CountersData.CounterTypes.Partial);
					    m_sendFrame_02.ReadSleepCycles((Port)i, CountersData.CounterTypes.Partial);
						m_sendFrame_02.ReadDesoldCycles((Port)i, CountersData.CounterTypes.Partial);
					}
				}
			}
        }
	}
}
