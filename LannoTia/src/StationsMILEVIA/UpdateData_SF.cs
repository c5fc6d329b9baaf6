/*
 * Refreshes a station of this type through SendFrame02_SF. No override loops over m_PortData.
 * Every read is station-wide except the program reads, which loop over
 * m_StationData.Settings.Programs. The constructor sets the inherited fields and then starts
 * UpdateDataProcess on a thread-pool task.
 */
using System.Threading.Tasks;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using EvsaTix.Station;
using StationsMILEVIA.Frames;

namespace StationsMILEVIA
{
	class UpdateData_SF : UpdateData
    {    
		SendFrame02_SF m_sendFrame;

        public UpdateData_SF(Station_Com station_Com, SendFrame02_SF sendFrame, StationData stationData, PortData[] portData)
		{
            m_sendFrame = sendFrame;
            m_StationData = stationData;
            m_PortData = portData;
            _station_Com = station_Com;
            Task.Run(() => UpdateDataProcess());
        }

        public override void UpdatePortInfo()
        {
            m_sendFrame.ReadFeeding();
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
            m_sendFrame.ReadDevicePIN();
            m_sendFrame.ReadDeviceName();
            m_sendFrame.ReadPINEnabled();
            m_sendFrame.ReadBeep();
            m_sendFrame.ReadLengthUnit();
            m_sendFrame.ReadConnectStatus();

            // Programs are requested by one-based number. With Programs.Length of 3 this sends
            // ReadProgram(1), (2) and (3), and the number fits a byte while the array holds at
            // most 255 entries.
            for(int i = 0; i <= m_StationData.Settings.Programs.Length-1; i++)
                m_sendFrame.ReadProgram((byte)(i+1));

            m_sendFrame.ReadProgramList();

            m_sendFrame.ReadRobotConfiguration();
        }
        
        public override void UpdateProfiles() {}

        public override void UpdateAllToolParam()
        {
            // All four tool reads are station-wide. UpdateToolParam(int) is empty, so the port
            // index is never used for this station type.
            m_sendFrame.ReadToolEnabled();
            m_sendFrame.ReadDispenserMode();
            m_sendFrame.ReadSpeed();
            m_sendFrame.ReadLength();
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
			// Partial counters are requested on every call, and no feature flag is consulted.
			m_sendFrame.ReadCounters(CountersData.CounterTypes.Total);
			m_sendFrame.ReadCounters(CountersData.CounterTypes.Partial);
        }
	}
}
