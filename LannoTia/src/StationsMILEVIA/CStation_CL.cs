/*
 * Connects a CL-type station to the common Station API. Getters return values straight from the
 * cached _stationData and _portData, which are also handed to the receive and send frame objects.
 * Setters first compare with the cache and, only on a change, queue a write frame followed by a
 * matching read frame, mark an ACK with SetTransaction and block in WaitQueryTransaction until
 * that transaction ends. Construction wires the frames and the connection-error handler, requests
 * the device UID and, if TrySetUUID returns true, builds the UpdateData_CL that enqueues the
 * initial data. Firmware updates go to a lazily created CUpdateFirmware02 whose events are turned
 * into status messages and UpdateMicroFirmwareFinishedEvent.
 */
using DataMILEVIA;
using LannoTia.Interfaces;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Modules.SearchMILEVIA;
using EvsaTix;
using EvsaTix.General;
using System;
using StationsMILEVIA.Frames;
using static EvsaTix.Station;

namespace StationsMILEVIA
{
    internal class CStation_CL : Station
    {
        /// <summary>
        /// Outgoing frame builder, created in InitializeCom during construction; every setter,
        /// reset and firmware call queues its frames through it.
        /// </summary>
        private SendFrame02_CL _sendFrame;
        /// <summary>
        /// Last progress percentage published; reset to 0 when each update starts, so only changed
        /// values are sent as status messages.
        /// </summary>
        private int _updateProgressLatValue;

        public CStation_CL(CConnectionData connectionData, Station_Com station_Com, bool initializeAssistant) : base(connectionData, station_Com)
        {
            StationType = EvsaTix.Station.eStationType.CL;

            // Runs after the base constructor, so it can use _stationData, _portData, _station_Com
            // and _stationNumDevice.
            InitializeCom(initializeAssistant);
        }

        #region Initialize and Dispose
        /// <summary>
        /// _updateData is null when TrySetUUID failed, hence the null-conditional; the send frame
        /// is disposed before the communication object.
        /// </summary>
        public override void Dispose()
        {
            _updateData?.Dispose();
            _sendFrame.Dispose();
            _station_Com.Dispose();
        }

        private void InitializeCom(bool initializeAssistant)
        {
            // The receive and send frames get the same data objects, communication object and
            // device number, so both work on one shared state.
            _receiveFrame = new ReceiveFrame02_CL(_stationData, _portData, _station_Com, _stationNumDevice);
            _receiveFrame.EndedTransaction += AddEndedTransaction;
            _sendFrame = new SendFrame02_CL(_stationData, _portData, _station_Com, _stationNumDevice);

            // A communication failure raises StationDisconnectedEvent with this station's UUID via
            // ConnectionError.
            _station_Com.ConnectionError += ConnectionError;

            // The UID read is queued before TrySetUUID is consulted, and the update-data object is
            // built only when it returns true.
            _sendFrame.ReadDeviceUID();
            if (TrySetUUID())
            {
                // When TrySetUUID fails, _updateData stays null; Dispose and
                // SetDefaultStationParams tolerate that.
                _updateData = new UpdateData_CL(_station_Com, _sendFrame, _stationData, _portData);
                // CheckDataInitialized runs once UpdateData_CL reports that the initial data
                // requests have been queued.
                _updateData.InitiallyDataEnqueued += CheckDataInitialized;
            }
        }
        #endregion

        public override void EndBootloader()
        {
            _sendFrame.EndBootloader();
        }

        public override EvsaTix.Station.CleanerMode GetPortCleanerMode(Port port)
        {
            CheckPortRange(port, NumPorts);
            // Only the first ToolSettings entry of the port is read; the port index is checked
            // against NumPorts first.
            return _portData[(int)port].ToolSettings[0].CleanerMode;
        }

        public override void SetPortCleanerMode(Port port, CleanerMode mode)
        {
            CheckPortRange(port, NumPorts);

            // The cached value skips traffic when nothing changes; the read after the write
            // refreshes the cache with the station's own value, and the ACK id from SetTransaction
            // is what WaitQueryTransaction waits on.
            if (_portData[(int)port].ToolSettings[0].CleanerMode != mode)
            {
                _sendFrame.WriteCleanerMode(mode);
                _sendFrame.ReadCleanerMode();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetPortMotorsState(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.MotorsOn;
        }

        public override void SetPortMotorsState(Port port, OnOff onOff)
        {
            CheckPortRange(port, NumPorts);

            // Same write, read-back and wait pattern as the cleaner mode, compared against the
            // cached MotorsOn state.
            if (_portData[(int)port].ToolStatus.MotorsOn != onOff)
            {
                _sendFrame.WriteMotorsState(onOff);
                _sendFrame.ReadMotorsState();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetPortDoorsState(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.DoorOpen;
        }

        public override ControlModeConnection GetControlMode()
        {
            return _stationData.Status.ControlMode;
        }

        public override void SetControlMode(ControlModeConnection mode)
        {
            // Comparing with the cached mode avoids a round trip when the requested mode is
            // already active.
            if (_stationData.Status.ControlMode != mode)
            {
                _sendFrame.WriteConnectStatus(mode, "");
                _sendFrame.ReadConnectStatus();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override void SetDefaultStationParams()
        {
            // When _updateData is null, only the reset frame is queued before the wait; otherwise
            // the station parameters are re-read too.
            _sendFrame.ReadResetParam();
            _updateData?.UpdateStationParam();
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
            // No soportado por MB/PB-C01
            _sendFrame.WriteCalibrationMode(onOff);
            _sendFrame.ReadCleanerMode();
            WaitQueryTransaction(SetTransaction());
        }

        /// <summary>
        /// The cached port array's length is also the bound passed to every CheckPortRange call
        /// here.
        /// </summary>
        public override int NumPorts => _portData.Length;

        public override string GetStationName()
        {
            return _stationData.Settings.Name;
        }

        public override void SetStationName(string stationName)
        {
            // CheckStationName runs before the comparison, so an unchanged name is still
            // validated.
            CheckStationName(stationName);

            if (_stationData.Settings.Name != stationName)
            {
                _sendFrame.WriteDeviceName(stationName);
                _sendFrame.ReadDeviceName();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override string UUID => _stationData.Info.UUID;

        public override void SetNewStationUUID()
        {
            // Fresh GUIDs are made on every call, written to the device and read back in one
            // waited transaction.
            ClsStationUID stationUid = new ClsStationUID();
            stationUid.NewGUIDS();
            _sendFrame.WriteDeviceUID(stationUid.StationData);
            _sendFrame.ReadDeviceUID();
            WaitQueryTransaction(SetTransaction());
        }

        public override int GetPortToolPluggedMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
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
        
        /// <summary>
        /// Queues the reset and counter read without marking an ACK or waiting, so it returns
        /// before the station answers.
        /// </summary>
        internal void ResetStationCounters()
        {
            // El reset de contadores ya genera el COUNTERS_BACK al finalizar satisfactoriamente
            _sendFrame.ReadResetCounters(CountersData.CounterTypes.Normal);
            _sendFrame.ReadCounters(CountersData.CounterTypes.Normal);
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
        
        /// <summary>
        /// Same as ResetStationCounters but for the partial counter set read by the *Partial
        /// getters.
        /// </summary>
        internal void ResetStationCountersPartial()
        {
            // El reset de contadores ya genera el COUNTERS_BACK al finalizar satisfactoriamente
            _sendFrame.ReadResetCounters(CountersData.CounterTypes.Partial);
            _sendFrame.ReadCounters(CountersData.CounterTypes.Partial);
        }
        
        public override CFeatures GetStationFeatures()
        {
            return _stationData.Info.Features;
        }

        /// <summary>
        /// Every setter passes this ACK id directly to WaitQueryTransaction.
        /// </summary>
        public override uint SetTransaction()
        {
            return _sendFrame.MarkACK();
        }

        private void ConnectionError()
        {
            StationDisconnectedEvent?.Invoke(UUID);
        }

        public override void UpdateMicrosFirmware(string softwareVersion, string model, byte[] firmware)
        {
            // The feature check runs before the "ON" status message is sent.
            CheckFeature(_stationData.Info.Features.FirmwareUpdate);

            StationMessageMonitor.GetInstance().StationMessage($"station/{UUID}/status/updateinprogress/{OnOff.ON}");

            _updateProgressLatValue = 0;
            // The updater is built once per station and reused; handlers are attached only then,
            // so repeated updates do not subscribe twice.
            if (_updateFirmware02 == null)
            {
                _updateFirmware02 = new CUpdateFirmware02(UUID, (ReceiveFrame02_CL)_receiveFrame, _sendFrame);
                _updateFirmware02.UpdateMicroFirmwareFinished += Event_UpdateMicroFirmwareFinished;
                _updateFirmware02.ProgressChanged += Event_UpdateProgressChanged;
            }
            // Hardware version and protocol come from the cached station info, not the caller.
            _updateFirmware02.UpdateMicrosFirmware(_stationNumDevice, softwareVersion, _stationData.Info.Version_Hardware, _stationData.Info.Protocol, model, firmware);
        }

        /// <summary>
        /// Listeners get the finished event before the "OFF" status message is sent.
        /// </summary>
        private void Event_UpdateMicroFirmwareFinished(string _UUID)
        {
            UpdateMicroFirmwareFinishedEvent?.Invoke(_UUID);
            StationMessageMonitor.GetInstance().StationMessage($"station/{_UUID}/status/updateinprogress/{OnOff.OFF}");
        }

        private void Event_UpdateProgressChanged(int progress)
        {
            // Clamp to 100: a report of 104 becomes 100 and is skipped if 100 was already sent; a
            // report of 37 after 36 sends ".../updateprogressvalue/37".
            progress = Math.Min(progress, 100);

            if (progress != _updateProgressLatValue)
            {
                _updateProgressLatValue = progress;
                StationMessageMonitor.GetInstance().StationMessage($"station/{UUID}/status/updateprogressvalue/{progress.ToString()}");
            }
        }

        /// <summary>
        /// Before the first update the updater is null, so this reports false and the progress
        /// getter reports 0.
        /// </summary>
        public override bool IsUpdating()
        {
            bool retVal = false;
            if (_updateFirmware02 != null)
                retVal = _updateFirmware02.IsUpdating;
            return retVal;
        }

        public override int GetUpdaterPogress()
        {
            int retVal = 0;
            if (_updateFirmware02 != null)
                retVal = _updateFirmware02.GetUpdaterPogress();
            return retVal;
        }
    }
}
