/*
 * Polls the HA station type through SendFrame02_HA, which has the most per-port and per-tool
 * reads. Every tick it reads port info and external air temperature for each port. Every second
 * tick it reads the selected temperature, flow and external temperature for each port. The
 * moderate tier reads station settings, optional robot data, per-tool parameters and device
 * versions. Flags in _stationData.Info.Features decide whether robot data, temperature levels and
 * partial counters are requested.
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
    internal class UpdateData_HA : DataUpdater
    {
        private readonly SendFrame02_HA _sendFrame;

        public UpdateData_HA(StationCom station_Com, SendFrame02_HA sendFrame, StationData stationData, PortData[] portData)
        {
            _sendFrame = sendFrame;
            _stationData = stationData;
            _portData = portData;
            _station_Com = station_Com;
            // Fields must be set before this line because the loop's first pass reads them
            // immediately.
            Task.Run(() => { UpdateDataProcess(); });
        }

        public override void UpdatePortInfo()
        {
            // Two requests per port every tick, at AboveNormal priority.
            for (int i = 0; i <= _portData.Length - 1; i++)
            {
                _sendFrame.ReadInfoPort((Port)i, StationFrame.Priority.AboveNormal);
                _sendFrame.ReadExternalAirTemp((Port)i, StationFrame.Priority.AboveNormal);
            }
        }

        public override void UpdatePortStatus()
        {
        }

        public override void UpdateAllSelectedTemperature()
        {
            // Three requests per port every two ticks; this tier is never held back by the send
            // backlog.
            for (int i = 0; i <= _portData.Length - 1; i++)
            {
                _sendFrame.ReadSelectTemp((Port)i, StationFrame.Priority.AboveNormal);
                _sendFrame.ReadSelectFlow((Port)i, StationFrame.Priority.AboveNormal);
                _sendFrame.ReadSelectExternalTemp((Port)i, StationFrame.Priority.AboveNormal);
            }
        }

        public override void UpdateStationStatus()
        {
            _sendFrame.ReadStationError(StationFrame.Priority.Normal);
        }

        public override void UpdateStationParam()
        {
            // Ten station-wide settings are read every 30 ticks, and once initialized only while
            // the backlog stays under 50.
            _sendFrame.ReadDeviceName(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadDevicePIN(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadMaxMinTemp(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadMaxMinFlow(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadMaxMinExternalTemp(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadPINEnabled(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadSelectedFile(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadTempUnit(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadBeep(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadConnectStatus(StationFrame.Priority.BelowNormal);

            // Robot reads come last, through UpdateRobot, at the same BelowNormal priority.
            UpdateRobot();
        }

        /// <summary>
        /// Requests nothing unless the station reports a robot feature.
        /// </summary>
        private void UpdateRobot()
        {
            if (_stationData.Info.Features.Robot)
            {
                _sendFrame.ReadRobotConfiguration(StationFrame.Priority.BelowNormal);
                _sendFrame.ReadRobotStatus(StationFrame.Priority.BelowNormal);
            }
        }

        public override void UpdateProfiles()
        {
        }

        public override void UpdateAllToolParam()
        {
            // Passes each port index to UpdateToolParam, so that method's per-tool rules apply to
            // every port.
            for (int i = 0; i < _portData.Length; i++)
            {
                UpdateToolParam(System.Convert.ToInt32(i));
            }
        }

        /// <summary>
        /// i must be a valid index into _portData. Each configured tool of the port gets four
        /// reads, or five when temperature levels are supported; entries set to NO_TOOL are
        /// skipped. The profile mode is read once per port after the loop, even when no tool is
        /// configured. For example, three entries with one NO_TOOL and TempLevels on give 2 × 5 + 1
        /// = 11 requests.
        /// </summary>
        public override void UpdateToolParam(int i)
        {
            foreach (var settings in _portData[i].ToolSettings)
            {
                if (settings.Tool != CStationTools.GenericStationTools.NO_TOOL)
                {
                    if (_stationData.Info.Features.TempLevels)
                        _sendFrame.ReadLevelsTemps((Port)i, settings.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame.ReadAjustTemp((Port)i, settings.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame.ReadTimeToStop((Port)i, settings.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame.ReadExternalTCMode(i, settings.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame.ReadStartMode((Port)i, settings.Tool, StationFrame.Priority.BelowNormal);
                }
            }

            _sendFrame.ReadProfileMode((Port)i, StationFrame.Priority.BelowNormal);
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
            // Four global counters per port, plus four partial ones when supported: 2 ports with
            // partial counters give 16 requests on each low pass.
            for (int i = 0; i <= _portData.Length - 1; i++)
            {
                _sendFrame.ReadPlugTime((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
                _sendFrame.ReadWorkTime((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
                _sendFrame.ReadWorkCycles((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
                _sendFrame.ReadSuctionCycles((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);

                if (_stationData.Info.Features.PartialCounters)
                {
                    _sendFrame.ReadPlugTime((Port)i, CountersData.CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                    _sendFrame.ReadWorkTime((Port)i, CountersData.CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                    _sendFrame.ReadWorkCycles((Port)i, CountersData.CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                    _sendFrame.ReadSuctionCycles((Port)i, CountersData.CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                }
            }
        }
    }
}
