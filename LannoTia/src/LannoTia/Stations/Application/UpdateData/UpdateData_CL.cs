/*
 * Polls the CL station type by filling a few DataUpdater tiers with read requests sent through
 * SendFrame02_CL, leaving the other tiers empty. Every tick it requests cleaner mode, motor state
 * and door state. The moderate tier reads connection status and device versions, and the low tier
 * reads counters.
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
    internal class UpdateData_CL : DataUpdater
    {
        private readonly SendFrame02_CL _sendFrame;

        /// <summary>
        /// Fields are assigned before Task.Run starts the loop, because the loop's first pass uses
        /// them at once; starting the task earlier could let it read unset fields.
        /// </summary>
        public UpdateData_CL(StationCom station_Com, SendFrame02_CL sendFrame, StationData stationData, PortData[] portData)
        {
            _sendFrame = sendFrame;
            _stationData = stationData;
            _portData = portData;
            _station_Com = station_Com;
            Task.Run(() => { UpdateDataProcess(); });
        }

        public override void UpdatePortInfo()
        {
            // Called every tick, at the highest priority this class uses.
            _sendFrame.ReadCleanerMode(StationFrame.Priority.AboveNormal);
            _sendFrame.ReadMotorsState(StationFrame.Priority.AboveNormal);
            _sendFrame.ReadDoorsState(StationFrame.Priority.AboveNormal);
        }

        public override void UpdatePortStatus()
        {
        }

        public override void UpdateAllSelectedTemperature()
        {
        }

        public override void UpdateStationStatus()
        {
        }

        public override void UpdateStationParam()
        {
            _sendFrame.ReadConnectStatus(StationFrame.Priority.BelowNormal);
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

            // Partial counters are requested only when the station's features report support for
            // them; global counters are always read.
            if (_stationData.Info.Features.PartialCounters)
                _sendFrame.ReadCounters(CountersData.CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
        }
    }
}
