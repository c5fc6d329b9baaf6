/*
 * Updates a station micro's firmware in two calls. UpdateMicrosFirmware stores the versions and
 * firmware bytes, sets the busy flag, switches the station to control mode and resets the device.
 * ContinueUpdating must come after it, because it relies on that stored data: it closes the
 * station link, reopens the same COM port, links to the bootloader and hands the data to the
 * CUpdateFirmwareBoot instance. Progress from that instance is raised again as ProgressChanged,
 * and the end is reported through UpdateMicroFirmwareFinished with the station UUID.
 */
using LannoTia.Shared.SerialPorts.Application;
using LannoTia.Stations.Application.Frames.Send;
using LannoTia.Stations.Application.Communication;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Station;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;

namespace LannoTia.Stations.Application.UpdateFirmware
{
    internal class CUpdateFirmware01
    {
        #region Vars ...
        #region Events ...
        internal delegate void ProgressChangedEventHandler(int progress);
        internal event ProgressChangedEventHandler ProgressChanged
        {
            add { ProgressChangedEvent += value; }
            remove { ProgressChangedEvent -= value; }
        }
        private ProgressChangedEventHandler? ProgressChangedEvent;

        public delegate void UpdateMicroFirmwareFinishedEventHandler(string stationUUID);
        public event UpdateMicroFirmwareFinishedEventHandler UpdateMicroFirmwareFinished
        {
            add { UpdateMicroFirmwareFinishedEvent += value; }
            remove { UpdateMicroFirmwareFinishedEvent -= value; }
        }
        private UpdateMicroFirmwareFinishedEventHandler? UpdateMicroFirmwareFinishedEvent;
        #endregion

        #region Vars:Private ...
        private readonly CUpdateFirmwareBoot _uBoot = new CUpdateFirmwareBoot();

        private readonly StationCom _station_Com;
        private readonly SendFrame01_SOLD _Frames_01;
        private readonly string _UUID;

        private bool _isUpdating;

        private string _softwareVersion;
        private string _hardwareVersion;
        private byte[] _firmwareToUpdate;
        #endregion
        #endregion

        #region Constructor ...
        public CUpdateFirmware01(string stationUUID, SendFrame01_SOLD frames_01, StationCom station_Com) 
        { 
            _UUID = stationUUID;
            _Frames_01 = frames_01;
            _station_Com = station_Com;

            // The boot updater's progress notice carries no value, so the current value is read
            // back through GetUpdaterPogress before it is raised.
            _uBoot.ProgressChanged += () => { ProgressChangedEvent?.Invoke(GetUpdaterPogress()); };
        }
        #endregion

        #region Methods ...
        internal bool IsMicroUpdatingProgress()
        {
            return _isUpdating;
        }
        internal void UpdateMicrosFirmware(string softwareVersion, string hardwareVersion, byte[] firmware)
        {
            // A request made while an update is running is ignored, and the firmware stored for
            // that update is not replaced.
            if (!_isUpdating)
            {
                _isUpdating = true;

                _softwareVersion = softwareVersion;
                _hardwareVersion = hardwareVersion;
                _firmwareToUpdate = firmware;

                // Control mode is requested at high priority before the reset.
                _Frames_01.WriteConnectStatus(ControlModeConnection.CONTROL, StationFrame.Priority.Hight);
                _Frames_01.DeviceReset();
            }
        }
        internal void ContinueUpdating()
        {
            string comPort = _station_Com.COMName();
            // The name is read first and the station link is disposed before the same port is
            // opened again by name, so the bootloader gets the port.
            _station_Com.Dispose();

            var port = new LannoTia.IO.Ports.SerialPort() { PortName = comPort };

            string boot = "";
            string errCode = "";
            // If linking to the bootloader fails, no firmware is written, but the cleanup and the
            // finished event below still run.
            if (StationBootCom.LinkToBoot(port, ref boot, ref errCode))
            {
                _uBoot.UpdateFirmware(port, _softwareVersion, _hardwareVersion, _firmwareToUpdate);
            }

            SerialPortConfigurator.Dispose(port);
            // The flag is cleared and the event is raised on both paths, so the event alone does
            // not show whether firmware was written.
            _isUpdating = false;
            UpdateMicroFirmwareFinishedEvent?.Invoke(_UUID);
        }

        public int GetUpdaterPogress()
        {
            return _uBoot.GetUpdaterPogress();
        }
        #endregion
    }
}
