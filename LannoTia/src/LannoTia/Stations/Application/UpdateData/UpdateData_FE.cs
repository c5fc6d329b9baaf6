/*
 * Polls the FE station type through SendFrame02_FE. Per-port reads loop over the indices of
 * _portData and pass each index as the Port value, so the number of requests grows with the port
 * count. Every tick it reads intake activation and continuous suction. The high tier reads error
 * and robot status, the moderate tier reads station and per-port suction settings and device
 * versions, and the low tier reads counters.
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
    internal class UpdateData_FE : DataUpdater
    {
        private readonly SendFrame02_FE _sendFrame;

        public UpdateData_FE(StationCom station_Com, SendFrame02_FE sendFrame, StationData stationData, PortData[] portData)
        {
            _sendFrame = sendFrame;
            _stationData = stationData;
            _portData = portData;
            _station_Com = station_Com;
            // Fields are set before the loop starts on the background task, since its first pass
            // uses them.
            Task.Run(() => { UpdateDataProcess(); });
        }

        public override void UpdatePortInfo()
        {
            // Two requests per port, one for the WORK state and one for the STAND state, then one
            // station-wide request: with 2 ports that is 5 requests each tick.
            for (int i = 0; i < _portData.Length; i++)
            {
                _sendFrame.ReadIntakeActivation((Port)i, ToolStatus_FE.WORK, StationFrame.Priority.AboveNormal);
                _sendFrame.ReadIntakeActivation((Port)i, ToolStatus_FE.STAND, StationFrame.Priority.AboveNormal);
            }

            _sendFrame.ReadContinuousSuction(StationFrame.Priority.AboveNormal);
        }

        public override void UpdatePortStatus()
        {
        }

        public override void UpdateAllSelectedTemperature()
        {
        }

        /// <summary>
        /// Sent at Normal priority every 10 ticks. Once the data is initialized, this runs only
        /// while fewer than 70 messages are pending.
        /// </summary>
        public override void UpdateStationStatus()
        {
            _sendFrame.ReadStationError(StationFrame.Priority.Normal);
            _sendFrame.ReadRobotStatus(StationFrame.Priority.Normal);
        }

        public override void UpdateStationParam()
        {
            _sendFrame.ReadConnectStatus(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadRobotConfiguration(StationFrame.Priority.BelowNormal);
            // The settings CStation_FE's getters return; nothing else reads them from the station.
            _sendFrame.ReadSuctionLevel(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadSelectFlow(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadFilterStatus(StationFrame.Priority.BelowNormal);
            // Five requests per port follow the five station-wide ones: 2 ports give 15 requests
            // on each moderate pass.
            for (int i = 0; i < _portData.Length; i++)
            {
                _sendFrame.ReadStandIntakes((Port)i, StationFrame.Priority.BelowNormal);
                _sendFrame.ReadSuctionDelay((Port)i, ToolStatus_FE.WORK, StationFrame.Priority.BelowNormal);
                _sendFrame.ReadSuctionDelay((Port)i, ToolStatus_FE.STAND, StationFrame.Priority.BelowNormal);
                _sendFrame.ReadActivationPedal((Port)i, StationFrame.Priority.BelowNormal);
                _sendFrame.ReadPedalMode((Port)i, StationFrame.Priority.BelowNormal);
            }
        }

        public override void UpdateProfiles()
        {
        }

        public override void UpdateAllToolParam()
        {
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
            _sendFrame.ReadCounters(CountersData.CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);

            // Partial counters are read only when the station reports the feature.
            if (_stationData.Info.Features.PartialCounters)
                _sendFrame.ReadCounters(CountersData.CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
        }
    }
}
