/*
 * Drives one MILEVIA_FE station over its communication channel and exposes it through the common
 * Station API. The constructor builds a receive frame and a send frame that share the station and
 * port data, queues a device UID read and, if TrySetUUID succeeds, starts an UpdateData_FE poller.
 * Getters only read the cached _stationData and _portData objects. Most setters skip the write
 * when the cached value already matches. Otherwise they queue a write frame and then a matching
 * read frame, and block in WaitQueryTransaction on the id that SetTransaction returns. Firmware
 * updates go to a lazily created CUpdateFirmware02, and its progress is published as station
 * status messages.
 */
using System;
using DataMILEVIA;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Modules.SearchMILEVIA;
using EvsaTix;
using StationsMILEVIA.Frames;

namespace StationsMILEVIA
{
    internal class CStation_FE : Station
    {
        /// <summary>
        /// Lower bound of the raw selected-flow setpoint the device uses. Together with
        /// MAX_STATION_SELECTED_FLOW it spans 130 device units, which are mapped linearly onto the
        /// station's MinFlow..MaxFlow feature range.
        /// </summary>
        private const int MIN_STATION_SELECTED_FLOW = 450;
        private const int MAX_STATION_SELECTED_FLOW = 580;

        /// <summary>
        /// Builds and queues every outgoing frame. It is created in InitializeCom before anything
        /// reads it, so it is never null after construction.
        /// </summary>
        private SendFrame02_FE _sendFrame;

        /// <summary>
        /// Last update progress published by Event_UpdateProgressChanged, so repeated identical
        /// progress values produce no further messages. UpdateMicrosFirmware resets it to 0 at the
        /// start of each update.
        /// </summary>
        private int _updateProgressLatValue = 0;

        /// <summary>
        /// Fixes the station type first, then wires up communication. By the time the constructor
        /// returns, the UID read has already been queued.
        /// </summary>
        public CStation_FE(CConnectionData connectionData, Station_Com station_Com, bool initializeAssistant) : base(connectionData, station_Com)
        {
            StationType = Station.eStationType.MILEVIA_FE;
            InitializeCom(initializeAssistant);
        }

        /// <summary>
        /// _updateData exists only if TrySetUUID succeeded during InitializeCom, hence the
        /// null-conditional; the send frame and the com object are always present.
        /// </summary>
        public override void Dispose()
        {
            _updateData?.Dispose();
            _sendFrame.Dispose();
            _station_Com.Dispose();
        }

        /// <summary>
        /// Order matters here: the receive frame and its EndedTransaction handler are in place
        /// before any frame is sent, so the reply to ReadDeviceUID can be parsed. The connection
        /// error handler is also attached before the first read.
        /// </summary>
        private void InitializeCom(bool initializeAssistant)
        {
            _receiveFrame = new ReceiveFrame02_FE(_stationData, _portData, _station_Com, _stationNumDevice);
            _receiveFrame.EndedTransaction += AddEndedTransaction;
            _sendFrame = new SendFrame02_FE(_stationData, _portData, _station_Com, _stationNumDevice);
            _station_Com.ConnectionError += ConnectionError;
            _sendFrame.ReadDeviceUID();

            // When TrySetUUID fails, no UpdateData_FE is created and _updateData stays null, so
            // CheckDataInitialized is never hooked to InitiallyDataEnqueued.
            if (TrySetUUID())
            {

                _updateData = new UpdateData_FE(_station_Com, _sendFrame, _stationData, _portData);
                _updateData.InitiallyDataEnqueued += CheckDataInitialized;

            }
        }

        public override void EndBootloader()
        {
            _sendFrame.EndBootloader();
        }

        public override Station.SuctionLevel GetPortSuctionLevel(Station.Port Port)
        {
            CheckPortRange(Port, NumPorts);

            return _portData[(int)Port].ToolStatus.SuctionLevel;
        }

        public override void SetPortSuctionLevel(Station.Port Port, Station.SuctionLevel level)
        {
            CheckPortRange(Port, NumPorts);

            // The write is skipped when the cached level already matches. WriteSuctionLevel takes
            // no port, so the level applies to the whole station even though Port is
            // range-checked.
            if (_portData[(int)Port].ToolStatus.SuctionLevel != level)
            {

                // Writing and then reading back refreshes the cached port data from the device's
                // reply. SetTransaction marks the point to acknowledge, and WaitQueryTransaction
                // blocks on that id until the queued frames are handled.
                _sendFrame.WriteSuctionLevel(level);
                _sendFrame.ReadSuctionLevel();
                WaitQueryTransaction(SetTransaction());

            }
        }

        public override int GetPortActualFlow(Station.Port Port)
        {
            CheckPortRange(Port, NumPorts);

            return _portData[(int)Port].ToolStatus.Flow_x_Mil;
        }

        public override int GetPortSpeed_RPM(Station.Port Port)
        {
            CheckPortRange(Port, NumPorts);

            return _portData[(int)Port].ToolStatus.Speed_RPM;
        }

        public override int GetPortToolSelectedFlow(Station.Port Port)
        {
            CheckPortRange(Port, NumPorts);

            //from mils to percentage
            float flowRange = (_stationData.Info.Features.MaxFlow - _stationData.Info.Features.MinFlow) / (float)(MAX_STATION_SELECTED_FLOW - MIN_STATION_SELECTED_FLOW);
            // Device units become flow units: flowRange = (MaxFlow - MinFlow) / 130, and the
            // result is rounded to a multiple of 100. With MinFlow 1000 and MaxFlow 2300,
            // flowRange is 10. A raw value of 515 gives 65*10 + 1000 = 1650, and 16.5 rounds to
            // even as 16, so the result is 1600.
            int value = (int)(Math.Round((((_portData[(int)Port].ToolStatus.SelectedFlow_x_Mil - MIN_STATION_SELECTED_FLOW) * flowRange) + _stationData.Info.Features.MinFlow) / 100d, 0) * 100d);

            return value;
        }

        public override void SetPortToolSelectedFlow(Station.Port Port, int value)
        {
            CheckPortRange(Port, NumPorts);

            //from percentage to mils
            float flowRange = (_stationData.Info.Features.MaxFlow - _stationData.Info.Features.MinFlow) / (float)(MAX_STATION_SELECTED_FLOW - MIN_STATION_SELECTED_FLOW);
            // This is the inverse mapping. The (int) cast truncates toward zero. Continuing the
            // example, a value of 1650 gives (650 / 10) + 450 = 515 device units; values outside
            // MinFlow..MaxFlow land outside 450..580.
            int setpointTo1062 = (int)((value - _stationData.Info.Features.MinFlow) / flowRange) + MIN_STATION_SELECTED_FLOW;

            // The comparison is in device units, so two requested values that truncate to the same
            // setpoint send nothing.
            if (_portData[(int)Port].ToolStatus.SelectedFlow_x_Mil != setpointTo1062)
            {

                _sendFrame.WriteSelectFlow(setpointTo1062);
                _sendFrame.ReadSelectFlow();
                WaitQueryTransaction(SetTransaction());

            }
        }

        public override int GetPortStandIntakes(Station.Port Port)
        {
            CheckPortRange(Port, NumPorts);

            return _portData[(int)Port].ToolStatus.StandIntakes;
        }

        public override void SetPortStandIntakes(Port Port, int intakes)
        {
            CheckPortRange(Port, NumPorts);

            // StandIntakes is written and read per port, unlike suction level and selected flow.
            if (_portData[(int)Port].ToolStatus.StandIntakes != intakes)
            {

                this._sendFrame.WriteStandIntakes(Port, intakes);
                this._sendFrame.ReadStandIntakes(Port);
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Any intake value other than Work or Stand returns OnOff.Off.
        /// </summary>
        public override Station.OnOff GetPortIntakeActivation(Station.Port Port, ToolStatus_FE intake)
        {
            CheckPortRange(Port, NumPorts);

            OnOff value = OnOff.Off;

            if (intake == ToolStatus_FE.Work)
            {

                // The raw activation value is cast straight to Station.OnOff, so the numeric
                // values of the two types must line up.
                value = (Station.OnOff)_portData[(int)Port].ToolStatus.IntakeActivationWork;

            }
            else if (intake == ToolStatus_FE.Stand)
            {

                value = (Station.OnOff)_portData[(int)Port].ToolStatus.IntakeActivationStand;

            }

            return value;
        }

        /// <summary>
        /// Unlike most setters, this one writes without comparing against the cached value, so
        /// every call sends a frame and waits.
        /// </summary>
        public override void SetPortWorkIntakeActivation(Station.Port Port, Station.OnOff activated)
        {
            CheckPortRange(Port, NumPorts);

            this._sendFrame.WriteWorkIntakeActivation(Port, activated);
            this._sendFrame.ReadIntakeActivation(Port, ToolStatus_FE.Work);
            WaitQueryTransaction(SetTransaction());
        }

        /// <summary>
        /// Returns 0 for any intake other than Work or Stand.
        /// </summary>
        public override int GetPortSuctionDelay(Station.Port Port, ToolStatus_FE intake)
        {
            CheckPortRange(Port, NumPorts);

            int value = 0;

            if (intake == ToolStatus_FE.Work)
            {

                value = _portData[(int)Port].ToolStatus.SuctionDelayWork;

            }
            else if (intake == ToolStatus_FE.Stand)
            {

                value = _portData[(int)Port].ToolStatus.SuctionDelayStand;

            }

            return value;
        }

        public override void SetPortSuctionDelay(Port Port, ToolStatus_FE intake, int delay)
        {
            CheckPortRange(Port, NumPorts);

            // Every intake that isn't Work is compared against the Stand delay; the send frame
            // receives the original intake.
            if (((intake == ToolStatus_FE.Work) ? _portData[(int)Port].ToolStatus.SuctionDelayWork : _portData[(int)Port].ToolStatus.SuctionDelayStand) != delay)
            {

                this._sendFrame.WriteSuctionDelay(Port, intake, delay);
                this._sendFrame.ReadSuctionDelay(Port, intake);
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Returns 0 for any intake other than Work or Stand; this class has no matching setter.
        /// </summary>
        public override int GetPortTimeToStopSuction(Port Port, ToolStatus_FE intake)
        {
            CheckPortRange(Port, NumPorts);

            int value = 0;

            if (intake == ToolStatus_FE.Work)
            {

                value = _portData[(int)Port].ToolStatus.TimeToStopSuctionWork;

            }
            else if (intake == ToolStatus_FE.Stand)
            {

                value = _portData[(int)Port].ToolStatus.TimeToStopSuctionStand;

            }

            return value;
        }

        public override Station.CPeripheralData.PedalAction GetPortActivationPedal(Station.Port Port)
        {
            CheckPortRange(Port, NumPorts);

            return _portData[(int)Port].ToolStatus.PedalActivation;
        }

        public override void SetPortActivationPedal(Port Port, Station.CPeripheralData.PedalAction activation)
        {
            CheckPortRange(Port, NumPorts);

            if (_portData[(int)Port].ToolStatus.PedalActivation != activation)
            {

                this._sendFrame.WriteActivationPedal(Port, activation);
                this._sendFrame.ReadActivationPedal(Port);
                WaitQueryTransaction(SetTransaction());

            }
        }

        public override Station.CPeripheralData.PedalMode GetPortPedalMode(Station.Port Port)
        {
            CheckPortRange(Port, NumPorts);

            return _portData[(int)Port].ToolStatus.PedalMode;
        }

        public override void SetPortPedalMode(Station.Port Port, Station.CPeripheralData.PedalMode mode)
        {
            CheckPortRange(Port, NumPorts);

            if (_portData[(int)Port].ToolStatus.PedalMode != mode)
            {

                this._sendFrame.WritePedalMode(Port, mode);
                this._sendFrame.ReadPedalMode(Port);
                WaitQueryTransaction(SetTransaction());

            }
        }

        public override int GetPortFilterStatus(Station.Port Port)
        {
            CheckPortRange(Port, NumPorts);

            return _portData[(int)Port].ToolStatus.FilterStatus;
        }

        /// <summary>
        /// The port is only range-checked: the reset and the status read take no port argument. The
        /// filter status is read right after the reset so the cached FilterStatus reflects it.
        /// </summary>
        public override void SetPortResetFilter(Port Port)
        {
            CheckPortRange(Port, NumPorts);

            _sendFrame.ReadResetFilter();
            _sendFrame.ReadFilterStatus();
            WaitQueryTransaction(SetTransaction());
        }

        public override Station.OnOff GetPortPedalConnectedStatus(Station.Port Port)
        {
            CheckPortRange(Port, NumPorts);

            return _portData[(int)Port].ToolStatus.PedalConnected;
        }

        public override Station.ControlModeConnection GetControlMode()
        {
            return _stationData.Status.ControlMode;
        }

        public override void SetControlMode(Station.ControlModeConnection mode)
        {
            if (_stationData.Status.ControlMode != mode)
            {
                // The empty string is passed as the second argument of the connect-status write.
                this._sendFrame.WriteConnectStatus(mode, "");
                this._sendFrame.ReadConnectStatus();
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Queues the parameter reset, then has UpdateData_FE re-queue the parameter reads, so the
        /// cache refreshes to the defaults before the wait ends. This relies on _updateData having
        /// been created in InitializeCom.
        /// </summary>
        public override void SetDefaultStationParams()
        {
            _sendFrame.ReadResetParam();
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

        public override Station.StationError GetStationError()
        {
            return _stationData.Status.ErrorStation;
        }

        public override Station.CStationTools.GenericStationTools[] GetStationTools()
        {
            // This station type reports no tools, so callers always get an empty array.
            return new Station.CStationTools.GenericStationTools[0];
        }

        /// <summary>
        /// The number of ports is the length of _portData, which is the bound every CheckPortRange
        /// call uses.
        /// </summary>
        public override int NumPorts => _portData.Length;

        public override string GetStationName()
        {
            return _stationData.Settings.Name;
        }

        public override void SetStationName(string stationName)
        {
            // The name is validated before it is compared with the cached one.
            CheckStationName(stationName);

            if (_stationData.Settings.Name != stationName)
            {

                this._sendFrame.WriteDeviceName(stationName);
                this._sendFrame.ReadDeviceName();
                WaitQueryTransaction(SetTransaction());

            }
        }

        public override string UUID => _stationData.Info.UUID;

        /// <summary>
        /// ClsStationUID generates fresh GUIDs, which are written to the device. Reading them back
        /// refreshes _stationData.Info, and the UUID property reports that value.
        /// </summary>
        public override void SetNewStationUUID()
        {
            ClsStationUID ci = new ClsStationUID();
            ci.NewGUIDS();
            this._sendFrame.WriteDeviceUID(ci.StationData);
            this._sendFrame.ReadDeviceUID();
            WaitQueryTransaction(SetTransaction());
        }

        public override string GetStationPIN()
        {
            return _stationData.Settings.PIN;
        }

        public override void SetStationPIN(string newPIN)
        {
            // Only 4-character PINs are sent; any other length is dropped without an error.
            // Accessing Length means a null newPIN throws a NullReferenceException.
            if ((newPIN.Length == 4) && (_stationData.Settings.PIN != newPIN))
            {
                this._sendFrame.WriteDevicePIN(newPIN);
                this._sendFrame.ReadDevicePIN();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override Station.OnOff GetStationBeep()
        {
            return _stationData.Settings.Beep;
        }

        public override void SetStationBeep(Station.OnOff beep)
        {
            if (_stationData.Settings.Beep != beep)
            {
                this._sendFrame.WriteBeep(beep);
                this._sendFrame.ReadBeep();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override Station.OnOff GetContinuousSuction()
        {
            return _stationData.Settings.ContinuousSuction;
        }

        public override void SetContinuousSuction(Station.OnOff suction)
        {
            if (_stationData.Settings.ContinuousSuction != suction)
            {
                this._sendFrame.WriteContinuousSuction(suction);
                this._sendFrame.ReadContinuousSuction();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override void SetPortWorkIntakes(int intakes)
        {
            // Only 2 or 4 work intakes are accepted; every other count reaches
            // ThrowExceptionPortRange.
            switch (intakes)
            {
                case 2:
                    break;
                case 4:
                    break;
                default:
                    ThrowExceptionPortRange();
                    break;
            }

            // The feature check runs only after the count has been checked.
            CheckFeature(_stationData.Info.Features.SwitchablePorts);

            // This write is neither read back nor waited on. Instead, StationDisconnectedEvent is
            // raised with the current UUID right after the frame is queued.
            _sendFrame.WriteWorkIntakes(intakes);

            StationDisconnectedEvent?.Invoke(this.UUID);
        }

        public override int GetPortToolPluggedMinutes(Station.Port port)
        {
            CheckPortRange(port, NumPorts);

            // Lifetime counters come from Counters; the *Partial getters below read the separate
            // PartialCounters object for the same fields.
            return _portData[(int)port].Counters.ContPlugMinutes;
        }

        public override int GetPortToolIdleMinutes(Station.Port port)
        {
            CheckPortRange(port, NumPorts);

            return _portData[(int)port].Counters.ContIdleMinutes;
        }

        public override int GetPortToolWorkIntakeMinutes(Station.Port port)
        {
            CheckPortRange(port, NumPorts);

            return _portData[(int)port].Counters.ContWorkIntakeMinutes;
        }

        public override int GetPortToolStandIntakeMinutes(Station.Port port)
        {
            CheckPortRange(port, NumPorts);

            return _portData[(int)port].Counters.ContStandIntakeMinutes;
        }

        public override int GetPortToolWorkCycles(Station.Port port)
        {
            CheckPortRange(port, NumPorts);

            return _portData[(int)port].Counters.ContWorkCycles;
        }

        /// <summary>
        /// Resets the lifetime counters and re-reads them. Neither SetTransaction nor
        /// WaitQueryTransaction is called, so this returns before the device answers.
        /// </summary>
        internal void ResetStationCounters()
        {
            _sendFrame.ReadResetCounters(Station.CountersData.CounterTypes.Lifetime);
            _sendFrame.ReadCounters(Station.CountersData.CounterTypes.Lifetime);
        }

        public override int GetPortToolPluggedMinutesPartial(Station.Port port)
        {
            CheckPortRange(port, NumPorts);

            return _portData[(int)port].PartialCounters.ContPlugMinutes;
        }

        public override int GetPortToolIdleMinutesPartial(Station.Port port)
        {
            CheckPortRange(port, NumPorts);

            return _portData[(int)port].PartialCounters.ContIdleMinutes;
        }

        public override int GetPortToolWorkIntakeMinutesPartial(Station.Port port)
        {
            CheckPortRange(port, NumPorts);

            return _portData[(int)port].PartialCounters.ContWorkIntakeMinutes;
        }

        public override int GetPortToolStandIntakeMinutesPartial(Station.Port port)
        {
            CheckPortRange(port, NumPorts);

            return _portData[(int)port].PartialCounters.ContStandIntakeMinutes;
        }

        public override int GetPortToolWorkCyclesPartial(Station.Port port)
        {
            CheckPortRange(port, NumPorts);

            return _portData[(int)port].PartialCounters.ContWorkCycles;
        }

        /// <summary>
        /// The port is not used: the partial counters are reset and re-read for the whole station,
        /// again without waiting.
        /// </summary>
        public override void ResetStationCountersPartial(Port port)
        {
            _sendFrame.ReadResetCounters(Station.CountersData.CounterTypes.Partial);
            _sendFrame.ReadCounters(Station.CountersData.CounterTypes.Partial);
        }

        internal override Station.CRobotData GetRobotConfiguration()
        {
            return _stationData.Settings.Robot;
        }

        internal override void SetRobotConfiguration(Station.CRobotData robotData)
        {
            // A write happens only when at least one of the seven robot fields differs from the
            // cache.
            if ((_stationData.Settings.Robot.Status != robotData.Status) ||
                (_stationData.Settings.Robot.Protocol != robotData.Protocol) ||
                (_stationData.Settings.Robot.Address != robotData.Address) ||
                (_stationData.Settings.Robot.Speed != robotData.Speed) ||
                (_stationData.Settings.Robot.DataBits != robotData.DataBits) ||
                (_stationData.Settings.Robot.StopBits != robotData.StopBits) ||
                (_stationData.Settings.Robot.Parity != robotData.Parity))
            {

                // The configuration is sent only while the cached robot status is Off. When the
                // robot is on, only the status below is written and the other fields are not sent.
                if (_stationData.Settings.Robot.Status == Station.OnOff.Off)
                {

                    this._sendFrame.WriteRobotConfiguration(robotData);
                    this._sendFrame.ReadRobotConfiguration();
                    WaitQueryTransaction(SetTransaction());

                }

                // The status is written after the configuration, so a robot being switched on
                // starts with its new settings.
                this._sendFrame.WriteRobotStatus(robotData.Status);
                this._sendFrame.ReadRobotStatus();
                WaitQueryTransaction(SetTransaction());

            }
        }

        public override Station.OnOff GetRobotStatus()
        {
            return _stationData.Settings.Robot.Status;
        }

        public override Station.CFeatures GetStationFeatures()
        {
            return _stationData.Info.Features;
        }

        /// <summary>
        /// MarkACK's return value is the transaction id that the setters pass to
        /// WaitQueryTransaction.
        /// </summary>
        public override uint SetTransaction()
        {
            return _sendFrame.MarkACK();
        }

        /// <summary>
        /// A communication error is reported to listeners as a disconnection of this station's
        /// UUID.
        /// </summary>
        private void ConnectionError()
        {
            StationDisconnectedEvent?.Invoke(this.UUID);
        }

        public override void UpdateMicrosFirmware(string softwareVersion, string model, byte[] firmware)
        {
            CheckFeature(_stationData.Info.Features.FirmwareUpdate);

            // The update is announced as in progress before the updater starts, and
            // Event_UpdateMicroFirmwareFinished announces Off.
            StationMessageMonitor.GetInstance().StationMessage(
                string.Format("station/{0}/status/updateinprogress/{1}", this.UUID, OnOff.On));

            _updateProgressLatValue = 0;

            // The updater and its two handlers are created only once, so repeated updates don't
            // subscribe the handlers again. The cast depends on InitializeCom having created a
            // ReceiveFrame02_FE.
            if (this._updateFirmware02 == null)
            {
                this._updateFirmware02 = new CUpdateFirmware02(this.UUID, (ReceiveFrame02_FE)_receiveFrame, _sendFrame);
                this._updateFirmware02.UpdateMicroFirmwareFinished += Event_UpdateMicroFirmwareFinished;
                this._updateFirmware02.ProgressChanged += Event_UpdateProgressChanged;
            }

            this._updateFirmware02.UpdateMicrosFirmware(_stationNumDevice, softwareVersion, _stationData.Info.Version_Hardware, _stationData.Info.Protocol, model, firmware);
        }

        /// <summary>
        /// The finished event is forwarded first, then the in-progress flag is published as Off for
        /// that UUID.
        /// </summary>
        private void Event_UpdateMicroFirmwareFinished(string _UUID)
        {
            UpdateMicroFirmwareFinishedEvent?.Invoke(_UUID);

            StationMessageMonitor.GetInstance().StationMessage(
                string.Format("station/{0}/status/updateinprogress/{1}", _UUID, OnOff.Off));
        }

        private void Event_UpdateProgressChanged(int progress)
        {
            // Progress is capped at 100 and published only when it changes. For example, inputs of
            // 97, 97 and 103 publish 97 and then 100.
            progress = Math.Min(progress, 100);

            if (progress != _updateProgressLatValue)
            {

                _updateProgressLatValue = progress;

                StationMessageMonitor.GetInstance().StationMessage(
                    string.Format("station/{0}/status/updateprogressvalue/{1}", this.UUID, progress.ToString()));

            }
        }

        /// <summary>
        /// Before the first firmware update no updater exists, so this reports false.
        /// </summary>
        public override bool IsUpdating()
        {
            bool updating = false;

            if (this._updateFirmware02 != null)
            {

                updating = this._updateFirmware02.IsUpdating;

            }

            return updating;
        }

        /// <summary>
        /// Before the first firmware update no updater exists, so this reports 0.
        /// </summary>
        public override int GetUpdaterPogress()
        {
            int progress = 0;

            if (this._updateFirmware02 != null)
            {

                progress = this._updateFirmware02.GetUpdaterPogress();

            }

            return progress;
        }
    }
}
