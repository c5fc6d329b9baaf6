/*
 * Polls the PH station type through SendFrame02_PH. Besides per-port reads driven by the length of
 * _portData, it issues reads for four TC channels numbered 0 to 3; that count is fixed in the code
 * and does not follow the port count. Every tick it reads port info and channel air temperature,
 * and the high tier reads errors and channel warnings. The moderate tier reads station and channel
 * settings, optional robot data, profile data, per-port settings and device versions, and the low
 * tier reads counters.
 */
namespace LannoTia.Stations.Application.UpdateData
{
    using System.Threading.Tasks;

    using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
    using LannoTia.Stations.Domain.Station;
    using LannoTia.Stations.Application.Frames.Send;
    using LannoTia.Stations.Domain.Ports;
    using LannoTia.Stations.Domain.Frames;

    /// <summary>
    /// Class inherits metodos and properties of DataUpdater
    /// Creates the thread that is responsible for update station data
    /// </summary>
    internal class UpdateData_PH : DataUpdater
    {
        private readonly SendFrame02_PH _sendFrame;

        public UpdateData_PH(StationCom station_Com, SendFrame02_PH sendFrame, StationData stationData, PortData[] portData)
        {
            _sendFrame = sendFrame;
            _stationData = stationData;
            _portData = portData;
            _station_Com = station_Com;
            // Fields are assigned before the loop is started so that its first pass finds them
            // set.
            Task.Run(() => { UpdateDataProcess(); });
        }

        public override void UpdatePortInfo()
        {
            // One request per port plus four channel requests every tick: 2 ports give 6 requests.
            for (int i = 0; i <= _portData.Length - 1; i++)
                _sendFrame.ReadInfoPort((Port)i, StationFrame.Priority.AboveNormal);

            //Update Info TC channels
            for (byte channel = 0; channel < 4; channel++)
                _sendFrame.ReadExternalAirTemp(channel, StationFrame.Priority.AboveNormal);
        }

        public override void UpdatePortStatus()
        {
        }

        public override void UpdateAllSelectedTemperature()
        {
        }

        public override void UpdateStationStatus()
        {
            // One error request and four channel warnings, every 10 ticks while the backlog
            // allows.
            _sendFrame.ReadStationError(StationFrame.Priority.Normal);

            //Update TC channels
            for (byte i=0; i<4; i++)
                _sendFrame.ReadTCChannelWarning(i, StationFrame.Priority.Normal);
        }

        /// <summary>
        /// Seven station-wide reads, two per channel, robot reads only with the robot feature, then
        /// three profile reads: 18 requests without a robot and 20 with one.
        /// </summary>
        public override void UpdateStationParam()
        {
            _sendFrame.ReadDeviceName(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadDevicePIN(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadMaxMinPower(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadMaxMinTemp(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadPINEnabled(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadBeep(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadConnectStatus(StationFrame.Priority.BelowNormal);

            //Update TC channels
            for (byte i = 0; i < 4; i++)
            {
                _sendFrame.ReadExternalTCMode(i, StationFrame.Priority.BelowNormal);
                _sendFrame.ReadSelectTemp(i, StationFrame.Priority.BelowNormal);
            }
            
            if (_stationData.Info.Features.Robot)
            {
                _sendFrame.ReadRobotConfiguration(StationFrame.Priority.BelowNormal);
                _sendFrame.ReadRobotStatus(StationFrame.Priority.BelowNormal);
            }

            // The profile, its settings and its teach data are read here on every moderate pass,
            // not in UpdateProfiles.
            _sendFrame.ReadProfile(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadProfileSettings(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadProfileTeach(StationFrame.Priority.BelowNormal);
        }

        public override void UpdateProfiles()
        {
        }

        public override void UpdateAllToolParam()
        {
            // Five settings per port, read every 30 ticks: 2 ports give 10 requests.
            for (int i = 0; i < _portData.Length; i++)
            {
                _sendFrame.ReadWorkMode((Port)i, StationFrame.Priority.BelowNormal);
                _sendFrame.ReadHeaterStatus((Port)i, StationFrame.Priority.BelowNormal);
                _sendFrame.ReadTimeToStop((Port)i, StationFrame.Priority.BelowNormal);
                _sendFrame.ReadSelectPower((Port)i, StationFrame.Priority.BelowNormal);
                _sendFrame.ReadActiveZones((Port)i, StationFrame.Priority.BelowNormal);
            }
        }

        public override void UpdateToolParam(int i)
        {
        }

        public override void UpdateAllPeripheralStatus()
        {
        }

        public override void UpdateAllPeripheralConfiguration()
        {
        }

        public override void UpdateMicros()
        {
            _sendFrame.ReadDeviceVersions(StationFrame.Priority.BelowNormal);
        }

        public override void UpdateCounters()
        {
            // Three global counters per port, plus three partial ones when the station reports
            // support for them.
            for (int i = 0; i <= _portData.Length - 1; i++)
            {
                _sendFrame.ReadPlugTime((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
                _sendFrame.ReadWorkTime((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
                _sendFrame.ReadWorkCycles((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);

                if (_stationData.Info.Features.PartialCounters)
                {
                    _sendFrame.ReadPlugTime((Port)i, CountersData.CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                    _sendFrame.ReadWorkTime((Port)i, CountersData.CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                    _sendFrame.ReadWorkCycles((Port)i, CountersData.CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                }
            }
        }
    }
}
