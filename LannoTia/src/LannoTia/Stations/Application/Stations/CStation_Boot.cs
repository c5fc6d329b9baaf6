/*
 * Represents a station seen in boot mode on a serial port. The constructor stores the given
 * versions, builds the UUID from the port name and both versions, and starts a background loop at
 * once. The loop reads the versions over the port every 200 ms and raises StationDisconnectedEvent
 * after ten failed reads in a row. UpdateMicrosFirmware hands the port to CUpdateFirmwareBoot on a
 * separate task, and sends update-in-progress events before and after the transfer. Dispose clears
 * the loop flag and releases the port through SerialPortConfigurator.
 */
using LannoTia.Stations.Application.Communication;
using LannoTia.Stations.Application.Events;
using LannoTia.Stations.Application.UpdateFirmware;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Features;
using LannoTia.Stations.Domain.Station;
using LannoTia.Shared.SerialPorts.Application;
using LannoTia.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace LannoTia.Stations.Application.Stations
{
    internal class CStation_Boot : Station
    {

        /// <summary>
        /// Pause between version reads, in milliseconds; with ten retries, a silent station is
        /// reported after ten failed reads, so after at least about two seconds of sleep.
        /// </summary>
        private const int TIME_MAINTAIN_CONNECTION          = 200;
        private const int MAX_RETRIES_READ_VERSION          = 10;

        private readonly SerialPort _serialPort;

        private readonly CUpdateFirmwareBoot _uBoot = new CUpdateFirmwareBoot();

        protected bool _threadMaintenanceConnectionAlive = true;
        private readonly Task _maintenance;
        /// <summary>
        /// Volatile so that IsUpdating, called from other threads, sees the value written by the
        /// update task.
        /// </summary>
        private volatile bool _updating;

        public CStation_Boot(string SoftwareVersion, string HardwareVersion, SerialPort newSerialPort) : base(null, null)
        {
            // STATION INIT

            _stationData.Info.StationType = eStationType.BOOT;

            State = StationState.Boot;
                
            _serialPort = newSerialPort;

            _stationData.Info.Version_Software = SoftwareVersion;

            _stationData.Info.Version_Hardware = HardwareVersion;

            // The parts are joined with underscores: port COM3, software 1.0 and hardware 2 give
            // COM3_1.0_2, so the same port gives a new UUID when its versions differ.
            _stationData.Info.UUID = newSerialPort.PortName + "_" + SoftwareVersion + "_" + HardwareVersion;


            // The task is kept so that the update process can wait for polling to end before it
            // uses the port.
            _maintenance = Task.Run(() => { MaintenanceConnectionProcess(); });
        }

        public override void Dispose()
        {
            _threadMaintenanceConnectionAlive = false;
            // Clearing the flag ends the polling loop at its next check, which can come up to one
            // sleep and one read later.
            SerialPortConfigurator.Dispose(_serialPort);
        }
        public override void Init() { }
        public override void SetControlMode(ControlModeConnection mode) {}
        public override string GetStationHWversion()
        {
            return _stationData.Info.Version_Hardware;
        }
        public override string GetStationSWversion()
        {
            return _stationData.Info.Version_Software;
        }

        public override string UUID
        { 
            get
            {
                return _stationData.Info.UUID;
            }
        }

        public override CFeatures GetStationFeatures()
        {
            return _stationData.Info.Features;
        }

        /// <summary>
        /// Returns at once with IsUpdating already true; the update runs on a task.
        /// </summary>
        public override void UpdateMicrosFirmware(string softwareVersion, string model, byte[] firmware)
        {
            _updating = true;
            _ = Task.Run(() => { UpdateMicrosFirmwareProcess(softwareVersion, firmware); });
        }

        private void UpdateMicrosFirmwareProcess(string softwareVersion, byte[] firmware)
        {
            // One event object carries both notifications; its list is cleared between them so the
            // second one carries only the false value.
            var evt = new StationEvent() { StationId = _stationData.Info.UUID };
            evt.Events.Add(("update_in_progress", true));
            StationMessageMonitor.GetInstance().Send(evt);                

            // Polling stops, and its last read ends, before the update begins so that version
            // reads do not share the serial port with the firmware transfer. The flag is never set
            // back to true, so polling stays off after the update.
            _threadMaintenanceConnectionAlive = false;
            _maintenance.Wait();

            _uBoot.UpdateFirmware(_serialPort, softwareVersion, _stationData.Info.Version_Hardware, firmware);
            _updating = false;

            evt.Events.Clear();
            evt.Events.Add(("update_in_progress", false));
            StationMessageMonitor.GetInstance().Send(evt);

            // Raised after the finished notification, with the UUID as its only argument.
            UpdateMicroFirmwareFinishedEvent?.Invoke(_stationData.Info.UUID);
        }

        public override bool IsUpdating()
        {
            return _updating;
        }

        public override int GetUpdaterPogress()
        {
            return _uBoot.GetUpdaterPogress();
        }

        //--------------------------------------------------------------------
        // THREAD: MAINTENANCE CONNECTION PROCESS
        //--------------------------------------------------------------------
        private void MaintenanceConnectionProcess()
        {
            // Counts consecutive failures down from 10. The tenth failure in a row brings it to 0
            // and raises the event once. Later failures push it below zero, so the event does not
            // fire again until a successful read resets the count.
            int errorCounter = MAX_RETRIES_READ_VERSION;

            while (_threadMaintenanceConnectionAlive)
            {
                // The versions that are read are not used; only whether a frame arrived counts.
                string SoftwareVersion  = "";
                string HardwareVersion  = "";

                bool isFrameReceived = StationBootCom.ReadVersions(_serialPort, ref SoftwareVersion, ref HardwareVersion);
                if (!isFrameReceived)
                {
                    if (--errorCounter == 0)
                    {
                        StationDisconnectedEvent?.Invoke(_stationData.Info.UUID);
                    }                        
                }
                else
                {
                    errorCounter = MAX_RETRIES_READ_VERSION;
                }

                Thread.Sleep(TIME_MAINTAIN_CONNECTION);
            }
        }
    }
}
