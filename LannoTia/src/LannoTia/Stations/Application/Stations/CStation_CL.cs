/*
 * Drives one CL-type station through a shared station base. The constructor builds the receive and
 * send frame objects, subscribes to communication events, requests the device UID and marks the
 * station Connected when a UUID is obtained. Getters return values cached in _stationData and
 * _portData, which are also handed to both frame objects. Setters queue a write and a read-back on
 * the send frame at high priority, then block in WaitQueryTransaction on the mark returned by
 * SetTransaction. Firmware updates go to a lazily created CUpdateFirmware02, and its progress and
 * completion are relayed as station events through StationMessageMonitor.
 */
using System;
using static LannoTia.Modules.CommunicationMILEVIA.StationCommunication.StationCom;
using LannoTia.Stations.Application.Frames.Send;
using LannoTia.Stations.Application.Frames.Receive;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Features;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Application.Uuid;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Stations.Application.UpdateFirmware;

using LannoTia.Search.Domain;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Application.Events;
using Priority = LannoTia.Stations.Domain.Frames.StationFrame.Priority;

namespace LannoTia.Stations.Application.Stations
{
    internal class CStation_CL : Station
    {
        /// <summary>
        /// Created in InitializeCom and used by every write, read and ACK mark in this class;
        /// disposed unconditionally in Dispose.
        /// </summary>
        private SendFrame02_CL _sendFrame;

        /// <summary>
        /// Last progress percentage published for the running firmware update; reset to 0 at the
        /// start of each update so repeated values are not sent again.
        /// </summary>
        private int _updateProgressLatValue;

        /// <summary>
        /// Construction already starts communication: InitializeCom runs here, so a new instance
        /// has queued a UID read before the caller gets it.
        /// </summary>
        public CStation_CL(ConnectionConfiguration connectionData, StationCom station_Com) : base(connectionData, station_Com)
        {
            _stationData.Info.StationType = LannoTia.Stations.Domain.Station.eStationType.CL;
            InitializeCom();
        }

        public override void Dispose()
        {
            // _updateData exists only after Init, hence the null check; _sendFrame is always
            // created by the constructor.
            _updateData?.Dispose();
            _sendFrame.Dispose();
            _station_Com.Dispose();
        }

        /// <summary>
        /// Creates frames and reads station configuration.
        /// </summary>
        private void InitializeCom()
        {
            // The receive frame shares the same data objects as the send frame. Its finished
            // transactions are forwarded to AddEndedTransaction.
            _receiveFrame = new ReceiveFrame02_CL(_stationData, _externalTcData, _portData, _station_Com, _stationNumDevice);
            _receiveFrame.EndedTransaction += AddEndedTransaction;
            _sendFrame = new SendFrame02_CL(_stationData, _portData, _station_Com, _stationNumDevice);

            // A connection error on the link becomes StationDisconnectedEvent, carrying this
            // station's UUID.
            _station_Com.ConnectionError += ConnectionError;
            _station_Com.EndBootloader += EndBootloader;

            // Reads information about station
            _sendFrame.ReadDeviceUID(Priority.Hight);

            // Try to read UUID, if we cant read it, so we drop this station.
            if (TrySetUUID())
            {
                // State is only changed here when TrySetUUID succeeds; on failure the state left
                // by the base class stays as it was.
                State = Station.StationState.Connected;
            }
        }

        /// <summary>
        /// This method gets all information from station for first time and after reset
        /// </summary>
        public override void Init()
        {
            // Create update data, we need to know hardware version before.
            _updateData = new UpdateData.UpdateData_CL(_station_Com, _sendFrame, _stationData, _portData);

            // Blocks until the station data is initialized, then marks an ACK and waits for every
            // request queued before it.
            WaitDataInitialized();

            WaitQueryTransaction(SetTransaction());
        }

        public override void EndBootloader()
        {
            _sendFrame.EndBootloader(Priority.Hight);
        }

        #region CleanerMode

        /// <summary>
        /// Returns the cleaner mode of a given port
        /// </summary>
        /// <param name="port">Port identifier</param>
        /// <returns>Cleaner mode of the port</returns>
        public override CleanerMode GetPortCleanerMode(Port port)
        {
            CheckPortRange(port, NumPorts);
            // Only the first entry of ToolSettings is read; the Port value cast to int is used
            // directly as the index into _portData.
            return _portData[(int)port].ToolSettings[0].CleanerMode;
        }

        /// <summary>
        /// Sets the cleaner mode of a given port
        /// </summary>
        /// <param name="port">Port identifier</param>
        /// <param name="mode">CleanerMode to be set</param>
        public override void SetPortCleanerMode(Port port, CleanerMode mode)
        {
            CheckPortRange(port, NumPorts);
            // The compare uses the cached value, so when the cache already holds the requested
            // mode no frames are sent and the call does not wait.
            if (_portData[(int)port].ToolSettings[0].CleanerMode != mode)
            {
                // The write is followed by a read-back so the cache reflects what the station
                // accepted. SetTransaction then marks the queue, and WaitQueryTransaction blocks
                // until that mark is acknowledged.
                _sendFrame.WriteCleanerMode(mode, Priority.Hight);
                _sendFrame.ReadCleanerMode(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }
        #endregion

        #region MotorsState
        /// <summary>
        /// Returns the turn on/off status of motors in the featured port
        /// </summary>
        /// <param name="port">Index of the port which motors are being considered</param>
        /// <returns>True or false depending on the state of the motors</returns>
        public override OnOff GetPortMotorsState(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.MotorsOn;
        }

        /// <summary>
        /// Turn on or off the motors in a port.
        /// </summary>
        /// <param name="port">Port identifier</param>
        /// <param name="onOff">Value is true to turn motors on and false to turnn them off</param>
        public override void SetPortMotorsState(Port port, OnOff onOff)
        {
            CheckPortRange(port, NumPorts);
            // Same write, read-back and wait sequence as the cleaner mode, skipped when the cached
            // motors state already matches.
            if (_portData[(int)port].ToolStatus.MotorsOn != onOff)
            {
                _sendFrame.WriteMotorsState(onOff, Priority.Hight);
                _sendFrame.ReadMotorsState(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }
        #endregion

        #region DoorsState
        /// <summary>
        /// Returns the opening state of a port's door.
        /// </summary>
        /// <param name="port">Port identifier</param>
        /// <returns>True the door is opened, false if it is closed</returns>
        public override OnOff GetPortDoorsState(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.DoorOpen;
        }
        #endregion

        #region StationMode

        /// <summary>
        /// Returns the connection mode of the station
        /// </summary>
        public override ControlModeConnection GetControlMode()
        {
            return _stationData.Status.ControlMode;
        }

        /// <summary>
        /// Sets the connection mode of the station
        /// </summary>
        /// <param name="mode">Mode to be set</param>
        public override void SetControlMode(ControlModeConnection mode)
        {
            // Control mode is station-wide, so no port range check is needed; the frames are
            // skipped when the cached mode already equals the requested one.
            if (_stationData.Status.ControlMode != mode)
            {
                _sendFrame.WriteConnectStatus(mode, Priority.Hight);
                _sendFrame.ReadConnectStatus(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }
        #endregion

        /// <summary>
        /// Writes all the defaul station params to the station.
        /// </summary>
        public override void SetDefaultStationParams()
        {
            // The reset request is queued first, then UpdateStationParam queues its parameter
            // requests. The single wait after both covers everything queued so far. Requires Init
            // to have run, since _updateData is created there.
            _sendFrame.ReadResetParam(Priority.Hight);

            // Updates the parameters
            _updateData.UpdateStationParam();
            WaitQueryTransaction(SetTransaction());
        }

        public override string GetStationProtocol()
        {
            return _stationData.Info.Protocol;
        }

        public override string GetStationModel()
        {
            return _stationData.Info.Model;
        }

        public override string GetStationModelType()
        {
            return _stationData.Info.ModelType;
        }

        public override int GetStationModelVersion()
        {
            return _stationData.Info.ModelVersion;
        }

        public override string GetStationHWversion()
        {
            return _stationData.Info.Version_Hardware;
        }

        public override string GetStationSWversion()
        {
            return _stationData.Info.Version_Software;
        }

        public override void SetCalibrationMode(OnOff onOff)
        {
            // Unlike the other setters, this one has no compare against a cached value, so the
            // write is always sent and always waited on.
            _sendFrame.WriteCalibrationMode(onOff, Priority.Hight);
            _sendFrame.ReadCleanerMode(Priority.Hight);
            WaitQueryTransaction(SetTransaction());
        }

        /// <summary>
        /// Returns the number of ports in this station.
        /// </summary>
        public override int NumPorts
        {
            // Port count equals the length of _portData, and every per-port method passes this to
            // CheckPortRange before indexing.
            get { return _portData.Length; }
        }

        /// <summary>
        /// Returns the number of extTc in this station.
        /// </summary>
        public override int NumExtTc
        {
            get { return _externalTcData.Length; }
        }

        /// <summary>
        /// Returns the name of the station 
        /// </summary>
        public override string GetStationName()
        {
            return _stationData.Settings.Name;
        }
        public override void SetStationName(string stationName)
        {
            // The name is validated before the compare, so an invalid name is rejected even when
            // it equals the current one.
            CheckStationName(stationName);

            if (_stationData.Settings.Name != stationName)
            {
                _sendFrame.WriteDeviceName(stationName, Priority.Hight);
                _sendFrame.ReadDeviceName(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override string UUID
        {
            get
            {
                return _stationData.Info.UUID;
            }
        }

        public override void SetNewStationUUID()
        {
            // Fresh identifiers are generated and written, then read back. The UUID property
            // therefore reports the station's stored value only after the wait returns.
            var uuidGenerator = new UuidGenerator();
            uuidGenerator.NewGUIDS();
            _sendFrame.WriteDeviceUID(uuidGenerator.StationData, Priority.Hight);
            _sendFrame.ReadDeviceUID(Priority.Hight);
            WaitQueryTransaction(SetTransaction());
        }

        public override int GetPortToolPluggedMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            // Total counters come from Counters, while the methods ending in Partial read the
            // separate PartialCounters set.
            return _portData[(int)port].Counters.ContPlugMinutes;
        }
        public override int GetPortToolCleaningContinuousModeMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContCleaningContinuousModeMinutes;
        }
        public override int GetPortToolCleaningDetectionModeMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContCleaningDetectionModeMinutes;
        }
        public override int GetPortToolWorkCycles(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContWorkCycles;
        }
        public override int GetPortDoorOpenCycles(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContDoorOpenCycles;
        }
        internal void ResetStationCounters()
        {
            // The reset and the re-read are only queued: no ACK mark is set and nothing is
            // awaited, so the counter getters can return old values right after this call.
            _sendFrame.ReadResetCounters(CountersData.CounterTypes.GLOBAL_COUNTER, Priority.Hight);
            _sendFrame.ReadCounters(CountersData.CounterTypes.GLOBAL_COUNTER, Priority.Hight);
        }

        public override int GetPortToolPluggedMinutesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContPlugMinutes;
        }
        public override int GetPortToolCleaningContinuousModeMinutesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContCleaningContinuousModeMinutes;
        }
        public override int GetPortToolCleaningDetectionModeMinutesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContCleaningDetectionModeMinutes;
        }
        public override int GetPortToolWorkCyclesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkCycles;
        }
        public override int GetPortDoorOpenCyclesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContDoorOpenCycles;
        }
        public override void ResetStationCountersPartial(Port port)
        {
            // Only the PARTIAL_COUNTER type is reset and re-read; as with the global reset, the
            // method returns right after queuing.
            _sendFrame.ReadResetCounters(CountersData.CounterTypes.PARTIAL_COUNTER, Priority.Hight);
            _sendFrame.ReadCounters(CountersData.CounterTypes.PARTIAL_COUNTER, Priority.Hight);
        }

        public override CFeatures GetStationFeatures()
        {
            return _stationData.Info.Features;
        }
        public override uint SetTransaction(Priority priority = Priority.Hight)
        {
            // The returned mark comes from the send frame's MarkACK and is what
            // WaitQueryTransaction waits on. The default priority matches the high priority used
            // for the requests queued before it.
            return _sendFrame.MarkACK(priority);
        }
        private void ConnectionError()
        {
            StationDisconnectedEvent?.Invoke(this.UUID);
        }

        public override void UpdateMicrosFirmware(string softwareVersion, string model, byte[] firmware)
        {
            // The update is refused unless the station reports the FirmwareUpdate feature.
            CheckFeature(_stationData.Info.Features.FirmwareUpdate);

            // update_in_progress true is sent before the updater starts, so listeners see the flag
            // before any progress values.
            var stationEvent = new StationEvent() { StationId = this.UUID };
            stationEvent.Events.Add(("update_in_progress", true));
            StationMessageMonitor.GetInstance().Send(stationEvent);

            _updateProgressLatValue = 0;

            // Created only once per station, so the two handlers are subscribed exactly once even
            // across repeated updates. The receive frame is cast to its CL type for the updater.
            if (_updateFirmware02 == null)
            {
                _updateFirmware02 = new CUpdateFirmware02(this.UUID, (ReceiveFrame02_CL)_receiveFrame, _sendFrame);
                _updateFirmware02.UpdateMicroFirmwareFinished += Event_UpdateMicroFirmwareFinished;
                _updateFirmware02.ProgressChanged += Event_UpdateProgressChanged;
            }

            // The hardware version and protocol come from the cached station info, and the device
            // number comes from the base class.
            _updateFirmware02.UpdateMicrosFirmware(_stationNumDevice, softwareVersion, _stationData.Info.Version_Hardware, _stationData.Info.Protocol, model, firmware);
        }

        private void Event_UpdateMicroFirmwareFinished(string _UUID)
        {
            // "update_in_progress" false goes out before the finished event, which drops the
            // station: MILEVIA_API passes on events of stations it holds only.
            var stationEvent = new StationEvent() { StationId = _UUID };
            stationEvent.Events.Add(("update_in_progress", false));
            StationMessageMonitor.GetInstance().Send(stationEvent);

            UpdateMicroFirmwareFinishedEvent?.Invoke(_UUID);
        }

        private void Event_UpdateProgressChanged(int progress)
        {
            // Progress is capped at 100, and an event is only sent when the value changes. For
            // example, if the last value was 100 and 104 arrives, it is clamped to 100 and nothing
            // is sent.
            progress = Math.Min(progress, 100);
            if (progress != _updateProgressLatValue)
            {
                _updateProgressLatValue = progress;
                var stationEvent = new StationEvent() { StationId = this.UUID };
                stationEvent.Events.Add(("update_in_progress_value", progress));
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }

        public override bool IsUpdating()
        {
            // Reports false until an updater exists, meaning no update has been started on this
            // instance.
            bool isUpdating = false;

            if (_updateFirmware02 != null)
            {
                isUpdating = _updateFirmware02.IsUpdating;
            }

            return isUpdating;
        }

        public override int GetUpdaterPogress()
        {
            // Returns 0 when no update has ever been started; otherwise returns whatever the
            // updater reports.
            int progress = 0;

            if (_updateFirmware02 != null)
            {
                progress = _updateFirmware02.GetUpdaterPogress();
            }

            return progress;
        }
    }
}
