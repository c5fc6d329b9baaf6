using DataMILEVIA;
using LannoTia.Helpers.IO;
using LannoTia.Interfaces;
using LannoTia.IO.Ports;
using LannoTia.Modules.CommunicationMILEVIA.ModelFrame;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using MILEVIALib.Extensions;
using EvsaTix;
using EvsaTix.General;
using System.Threading;
using System.Threading.Tasks;
using static EvsaTix.Station;
namespace StationsMILEVIA
{
    // Esta clase sólo se usará para reprogramar la estación y para proporcionar al gestor de estaciones
    // y que pueda gestionar el procedimiento de reprogramación.
    // Esta clase sirve únicamente para proporcionar las funciones mínimas con las que poder gestionar
    // la parte común que llega del modulo de firmware update.
    internal class CStation_Boot : Station
    {
        /// <summary>
        /// Polling interval in milliseconds for the version read that keeps the boot connection
        /// watched.
        /// </summary>
        private const int TIME_MAINTAIN_CONNECTION = 200;
        private const string DEFAULT_MODEL = "*** BOOT ***";
        /// <summary>
        /// Number of consecutive failed version reads before the station is reported as
        /// disconnected. At 200 ms per poll, that is about 2 seconds.
        /// </summary>
        private const int MAX_RETRIES_READ_VERSION = 10;

        private readonly LannoTia.IO.Ports.SerialPort m_serialPort;
        private readonly EvsaTix.Station.CStationInfoData m_info = new EvsaTix.Station.CStationInfoData();
        private readonly CUpdateFirmwareBoot m_uBoot = new CUpdateFirmwareBoot();

        protected bool m_ThreadMaintenanceConnectionAlive = true;
        private readonly Task m_Maintenance;

        #region Constructor Polimorfismo UUID único.
        /// <summary>
        /// Base gets no connection data or communication object. Everything this handler reports
        /// comes from m_info and the serial port.
        /// </summary>
        public CStation_Boot(string SoftwareVersion, string HardwareVersion, LannoTia.IO.Ports.SerialPort newSerialPort) : base(null, null)
        {
            StationType = EvsaTix.Station.eStationType.Unknown;
            State = StationState.Boot;

            m_serialPort = newSerialPort;
            m_info.Version_Software = SoftwareVersion;
            m_info.Version_Hardware = HardwareVersion;
            // The identifier is built from port and versions, e.g. "COM3_1.0_2.0", so two boot
            // devices on different ports never share one.
            m_info.UUID = newSerialPort.PortName + "_" + SoftwareVersion + "_" + HardwareVersion;

            // Llevamos a cabo el polling para saber cuándo el equipo sale del modo boot
            m_Maintenance = Task.Run(() =>
            {
                MaintenanceConnectionProcess();
            });
        }

        #endregion
        public override void Dispose()
        {
            // Stops the polling loop before the port is released. The loop can still finish the
            // read already in progress.
            m_ThreadMaintenanceConnectionAlive = false;
            MILEVIASerialPortHelper.Dispose(m_serialPort);
        }

        #region Gestión de comunicaciones
        // No hacen falta las porque llegan del módulo de firmware update y no aportan absolutamente nada,
        // por eso simplemente devuelvo valores en fijo. Pero hay que sobre-escribirlos porque sino no nos
        // funcionaría el módulo.
        public override void SetControlMode(ControlModeConnection mode) { }

        public override string GetStationHWversion()
        {
            return m_info.Version_Hardware;
        }

        public override string GetStationSWversion()
        {
            return m_info.Version_Software;
        }

        public override string UUID { get { return m_info.UUID; } }

        public override CFeatures GetStationFeatures()
        {
            return m_info.Features;
        }

        /// <summary>
        /// Model is ignored here. The update runs in the background so the caller returns at once;
        /// progress is read through IsUpdating and GetUpdaterPogress.
        /// </summary>
        public override void UpdateMicrosFirmware(string softwareVersion, string model, byte[] firmware)
        {
            Task.Run(() =>
            {
                UpdateMicrosFirmwareProcess(softwareVersion, firmware);
            });
        }

        private void UpdateMicrosFirmwareProcess(string softwareVersion, byte[] firmware)
        {
            // Status goes out before the update, and polling is stopped, and its last read ended,
            // so version reads do not compete with the firmware transfer on the same port.
            StationMessageMonitor.GetInstance().StationMessage($"station/{m_info.UUID}/status/updateinprogress/{EvsaTix.General.OnOff.ON}");
            m_ThreadMaintenanceConnectionAlive = false;
            m_Maintenance.Wait();

            // Actualización del firmware.
            m_uBoot.UpdateFirmware(m_serialPort, softwareVersion, m_info.Version_Hardware, firmware);

            StationMessageMonitor.GetInstance().StationMessage($"station/{m_info.UUID}/status/updateinprogress/{EvsaTix.General.OnOff.OFF}");

            // The finished event is raised after the OFF message, whatever the outcome of
            // UpdateFirmware.
            UpdateMicroFirmwareFinishedEvent?.Invoke(m_info.UUID);
        }   
        public override bool IsUpdating()
        {
            return m_uBoot.IsUpdating;
        }

        public override int GetUpdaterPogress()
        {
            return m_uBoot.GetUpdaterPogress();
        }
        #endregion

        #region Otros.
        /// <summary>
        /// Polls the device versions while it stays in boot mode. Any successful read restores the
        /// full retry count.
        /// </summary>
        private void MaintenanceConnectionProcess()
        {
            int numRetries = MAX_RETRIES_READ_VERSION;

            while (m_ThreadMaintenanceConnectionAlive)
            {
                string HWVersion = "";
                string UUID = "";

                if (!Station_Boot_Com.ReadVersions(m_serialPort, ref HWVersion, ref UUID))
                {
                    numRetries--;

                    // Fires only when the counter reaches exactly zero, so a run of failures
                    // reports the disconnection once; later failures keep decrementing without
                    // firing again.
                    if (numRetries == 0)
                    {
                        // Se lo comunico al gestor de estaciones para que elimine la estación de la lista.
                        StationDisconnectedEvent?.Invoke(m_info.UUID);
                    }
                }
                else
                {
                    numRetries = MAX_RETRIES_READ_VERSION;
                }

                Thread.Sleep(TIME_MAINTAIN_CONNECTION);
            }
        }
        #endregion
    }
}
