/*
 * Polls the SF station type through SendFrame02_SF. It has no per-port loops, and its only
 * variable-length read follows the number of programs in the station settings. Every tick it reads
 * feeding, and the high tier reads error and robot status. The moderate tier reads settings, every
 * program, the program list, robot configuration, tool settings and device versions, and the low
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
    internal class UpdateData_SF : DataUpdater
    {
        private readonly SendFrame02_SF _sendFrame;

        public UpdateData_SF(StationCom station_Com, SendFrame02_SF sendFrame, StationData stationData, PortData[] portData)
        {
            _sendFrame = sendFrame;
            _stationData = stationData;
            _portData = portData;
            _station_Com = station_Com;
            // Fields must be assigned before the loop starts on the background task.
            Task.Run(() => { UpdateDataProcess(); });
        }

        public override void UpdatePortInfo()
        {
            _sendFrame.ReadFeeding(StationFrame.Priority.AboveNormal);
        }

        public override void UpdatePortStatus()
        {
        }

        public override void UpdateAllSelectedTemperature()
        {
        }

        public override void UpdateStationStatus()
        {
            _sendFrame.ReadStationError(StationFrame.Priority.Normal);
            // Robot status is requested here without checking a robot feature flag.
            _sendFrame.ReadRobotStatus(StationFrame.Priority.Normal);
        }

        public override void UpdateStationParam()
        {
            _sendFrame.ReadDevicePIN(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadDeviceName(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadPINEnabled(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadBeep(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadLengthUnit(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadConnectStatus(StationFrame.Priority.BelowNormal);
            // Programs are requested by number starting at 1, so a Programs array of length 3
            // gives reads for programs 1, 2 and 3. The array length is read on each moderate pass,
            // so resizing it changes how many programs are polled.
            for (int i = 0; i < _stationData.Settings.Programs.Length; i++)
                _sendFrame.ReadProgram((byte)(i + 1), StationFrame.Priority.BelowNormal);
            _sendFrame.ReadProgramList(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadRobotConfiguration(StationFrame.Priority.BelowNormal);
        }

        public override void UpdateProfiles()
        {
        }

        public override void UpdateAllToolParam()
        {
            // Four station-wide reads that take no port index.
            _sendFrame.ReadToolEnabled(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadDispenserMode(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadSpeed(StationFrame.Priority.BelowNormal);
            _sendFrame.ReadLength(StationFrame.Priority.BelowNormal);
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
            // Global and partial counters are both requested on every low pass, with no feature
            // check.
            _sendFrame.ReadCounters(CountersData.CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
            _sendFrame.ReadCounters(CountersData.CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
        }
    }
}
