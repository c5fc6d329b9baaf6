/*
 * Drives one solder-feeder station through two frame objects that share the _stationData and
 * _portData caches: ReceiveFrame02_SF parses replies into them, and SendFrame02_SF queues
 * requests. Getters read only those caches. Setters skip the link when the cache already holds the
 * value; otherwise they queue the write and its read-back, then block in WaitQueryTransaction on
 * the id that SetTransaction returns. The constructor must fill the program slots and build both
 * frames before the first request, and Init must run before SetDefaultStationParams, which uses
 * the UpdateData_SF that Init creates. Firmware flashing is handed to CUpdateFirmware02, and its
 * progress and completion are passed on to StationMessageMonitor.
 */
using System;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Search.Domain;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Application.Events;
using LannoTia.Stations.Application.Frames.Receive;
using LannoTia.Stations.Application.Frames.Send;
using LannoTia.Stations.Application.UpdateData;
using LannoTia.Stations.Application.UpdateFirmware;
using LannoTia.Stations.Application.Uuid;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Features;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.TinDispenser;
using Priority = LannoTia.Stations.Domain.Frames.StationFrame.Priority;

namespace LannoTia.Stations.Application.Stations
{
    /// <summary>
    /// Solder feeder (SF): one port, no tools. Getters return what ReceiveFrame02_SF stored; setters
    /// send the write and the read-back, then wait for the transaction, so the cache holds what
    /// the station accepted when they return. Program numbers are 1-based, as on the wire.
    /// </summary>
    internal class CStation_SF : Station
    {
        /// <summary>
        /// Placeholder name the station gives an empty program slot (see ReceiveFrame02_SF).
        /// </summary>
        private const string EMPTY_PROGRAM_NAME = "--------";
        /// <summary>
        /// Checked only in SetStationProgram: an 8-character name is accepted, a 9-character one
        /// throws through ThrowExceptionInvalidName.
        /// </summary>
        private const int MAX_LENGTH_PROGRAM_NAME = 8;

        /// <summary>
        /// Built in InitializeCom and then handed to UpdateData_SF in Init and to
        /// CUpdateFirmware02, so all three queue on the same sender.
        /// </summary>
        private SendFrame02_SF _sendFrame;

        /// <summary>
        /// Last progress percentage sent for the current firmware update; it is reset to 0 at each
        /// start, so a first report of 0 is not sent again.
        /// </summary>
        private int _updateProgressLatValue;

        public CStation_SF(ConnectionConfiguration connectionData, StationCom station_Com) : base(connectionData, station_Com)
        {
            // Set before InitializeCom, so the type is in place before any frame is exchanged.
            _stationData.Info.StationType = eStationType.SF;

            // The settings hold 35 empty slots; ReceiveFrame02_SF writes into the program objects,
            // so they exist before the first program reply.
            for (int i = 0; i < _stationData.Settings.Programs.Length; i++)
            {
                // Each slot gets its own object, so a reply for one program never changes another.
                _stationData.Settings.Programs[i] = new CProgramDispenserData();
            }

            // Runs last, after the program slots exist, because the first replies may already be
            // parsed into them.
            InitializeCom();
        }

        public override void Dispose()
        {
            // Null-conditional, because _updateData exists only once Init has run.
            _updateData?.Dispose();
            _sendFrame.Dispose();
            _station_Com.Dispose();
        }

        /// <summary>
        /// The receive frame is created before any request is sent so the reply to the first UID
        /// read is parsed. The state becomes Connected only once TrySetUUID succeeds.
        /// </summary>
        private void InitializeCom()
        {
            // Created first, so the answer to the UID read queued below has a parser.
            _receiveFrame = new ReceiveFrame02_SF(_stationData, _externalTcData, _portData, _station_Com, _stationNumDevice);
            // Subscribed before any request is queued, so no ended transaction is lost for
            // WaitQueryTransaction.
            _receiveFrame.EndedTransaction += AddEndedTransaction;
            _sendFrame = new SendFrame02_SF(_stationData, _portData, _station_Com, _stationNumDevice);

            // A link error is turned into StationDisconnectedEvent in ConnectionError.
            _station_Com.ConnectionError += ConnectionError;

            // Queued at high priority ahead of everything else; TrySetUUID depends on its answer.
            _sendFrame.ReadDeviceUID(Priority.Hight);

            // If TrySetUUID fails, State is not set here and stays as the base class left it.
            if (TrySetUUID())
            {
                State = StationState.Connected;
            }
        }

        /// <summary>
        /// Starts the polling and waits for its first pass, then for every request queued so far.
        /// </summary>
        public override void Init()
        {
            // Polls through the same send frame and writes into the same caches the getters read.
            _updateData = new UpdateData_SF(_station_Com, _sendFrame, _stationData, _portData);
            WaitDataInitialized();
            // The mark is queued after everything the first polling pass queued, so the caches are
            // filled on return.
            WaitQueryTransaction(SetTransaction());
        }

        public override void EndBootloader()
        {
            _sendFrame.EndBootloader(Priority.Hight);
        }

        #region Port enabled
        public override OnOff GetEnabledPort(Port port)
        {
            // NumPorts is _portData.Length, so an index outside that array throws before it is
            // used.
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.EnabledPort;
        }

        public override void SetEnabledPort(Port port, OnOff enabled)
        {
            CheckPortRange(port, NumPorts);
            // Equal to the cache means no frame is sent and the call returns at once.
            if (_portData[(int)port].ToolStatus.EnabledPort != enabled)
            {
                // The read-back is queued right after the write, so the cache shows what the
                // station kept, not what was asked for.
                _sendFrame.WriteToolEnabled(enabled, Priority.Hight);
                _sendFrame.ReadToolEnabled(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }
        #endregion

        #region Dispenser mode and feeding
        public override DispenserMode GetPortDispenserMode(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.DispenserMode;
        }

        /// <summary>
        /// nbrProgram is sent with every mode; in PROGRAM mode it must be a program number (1 to
        /// 35), and it is the selected program afterwards.
        /// </summary>
        public override void SetPortDispenserMode(Port port, DispenserMode mode, byte nbrProgram)
        {
            CheckPortRange(port, NumPorts);
            // In every other mode nbrProgram is sent unchecked.
            if (mode == DispenserMode.PROGRAM)
            {
                CheckProgramNumber(nbrProgram);
            }

            // With PROGRAM mode and program 3 cached, PROGRAM 5 sends and PROGRAM 3 does nothing;
            // asking for the cached non-program mode again also does nothing, whatever nbrProgram
            // is.
            if (_portData[(int)port].ToolStatus.DispenserMode != mode ||
                (mode == DispenserMode.PROGRAM && _stationData.Settings.SelectedProgram != nbrProgram))
            {
                _sendFrame.WriteDispenserMode(mode, nbrProgram, Priority.Hight);
                _sendFrame.ReadDispenserMode(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override CSpeed GetPortSpeed(Port port)
        {
            CheckPortRange(port, NumPorts);
            // A new object is returned, so the caller cannot change the cached speed.
            CSpeed speed = new CSpeed();
            speed.InMillimetersPerSecond(_portData[(int)port].ToolStatus.Speed.ToMillimetersPerSecond());
            return speed;
        }

        /// <summary>
        /// Sent in tenths of mm/s; a speed that does not fit 0 to 6553.5 mm/s throws
        /// OverflowException.
        /// </summary>
        public override void SetPortSpeed(Port port, CSpeed speed)
        {
            CheckPortRange(port, NumPorts);
            // 12.34 mm/s gives 123.4, which rounds to 123.
            ushort tenths = ToTenths(speed.ToMillimetersPerSecond());
            // Compared in tenths, so a request that rounds to the cached value, such as 12.31
            // against 12.34 (both 123), sends nothing.
            if (ToTenths(_portData[(int)port].ToolStatus.Speed.ToMillimetersPerSecond()) != tenths)
            {
                _sendFrame.WriteSpeed(tenths, Priority.Hight);
                _sendFrame.ReadSpeed(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override CLength GetPortLength(Port port)
        {
            CheckPortRange(port, NumPorts);
            // Returned as a copy, like the speed.
            return CopyLength(_portData[(int)port].ToolStatus.Length);
        }

        /// <summary>
        /// Sent in tenths of mm; a length that does not fit 0 to 6553.5 mm throws
        /// OverflowException.
        /// </summary>
        public override void SetPortLength(Port port, CLength length)
        {
            CheckPortRange(port, NumPorts);
            ushort tenths = ToTenths(length.ToMillimeters());
            // Same rounding as the speed: 25.04 mm and 25.01 mm both give 250, so nothing is sent.
            if (ToTenths(_portData[(int)port].ToolStatus.Length.ToMillimeters()) != tenths)
            {
                _sendFrame.WriteLength(tenths, Priority.Hight);
                _sendFrame.ReadLength(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetPortFeedingState(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.FeedingState;
        }

        public override ushort GetPortFeedingPercent(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.FeedingPercent;
        }

        public override CLength GetPortFeedingLength(Port port)
        {
            CheckPortRange(port, NumPorts);
            return CopyLength(_portData[(int)port].ToolStatus.FeedingLength);
        }

        public override byte GetPortCurrentProgramStep(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.CurrentProgramStep;
        }
        #endregion

        #region Programs
        public override byte GetStationSelectedProgram()
        {
            return _stationData.Settings.SelectedProgram;
        }

        /// <summary>
        /// Returns a copy, so the caller cannot change the cache.
        /// </summary>
        public override CProgramDispenserData GetStationProgram(byte nbrProgram)
        {
            CheckProgramNumber(nbrProgram);
            // The number is 1-based: program 1 is slot 0 and the last program is slot
            // Programs.Length - 1.
            CProgramDispenserData program = _stationData.Settings.Programs[nbrProgram - 1];
            return new CProgramDispenserData
            {
                Name = program.Name,
                Enabled = program.Enabled,
                Length_1 = program.Length_1,
                Speed_1 = program.Speed_1,
                Length_2 = program.Length_2,
                Speed_2 = program.Speed_2,
                Length_3 = program.Length_3,
                Speed_3 = program.Speed_3
            };
        }

        /// <summary>
        /// The name is at most 8 characters. Enabled is not sent: the station derives it from the
        /// content.
        /// </summary>
        public override void SetStationProgram(byte nbrProgram, CProgramDispenserData program)
        {
            CheckProgramNumber(nbrProgram);
            // A null name counts as empty and passes; the object itself is handed to WriteProgram
            // unchanged.
            if ((program.Name ?? "").Length > MAX_LENGTH_PROGRAM_NAME)
            {
                ThrowExceptionInvalidName();
            }

            // No cache comparison here, so every call sends the write and the read-back.
            _sendFrame.WriteProgram(nbrProgram, program, Priority.Hight);
            _sendFrame.ReadProgram(nbrProgram, Priority.Hight);
            WaitQueryTransaction(SetTransaction());
        }

        /// <summary>
        /// Writes the empty program (placeholder name, all zero) into the slot, then reads back the
        /// slot and the concatenated list, which the station may have remapped.
        /// </summary>
        public override void DeleteStationProgram(byte nbrProgram)
        {
            CheckProgramNumber(nbrProgram);

            // All fields other than the name keep their defaults, which is how the station
            // represents an empty slot.
            _sendFrame.WriteProgram(nbrProgram, new CProgramDispenserData { Name = EMPTY_PROGRAM_NAME }, Priority.Hight);
            _sendFrame.ReadProgram(nbrProgram, Priority.Hight);
            // Read too because deleting a program may change the list, as stated above.
            _sendFrame.ReadProgramList(Priority.Hight);
            WaitQueryTransaction(SetTransaction());
        }

        public override byte[] GetStationConcatenateProgramList()
        {
            // A clone, so the caller cannot change the cached list.
            return (byte[])_stationData.Settings.ConcatenateProgramList.Clone();
        }

        /// <summary>
        /// At most 35 entries, each 0 (none) or a program number; a shorter list is sent padded
        /// with zeros.
        /// </summary>
        public override void SetStationConcatenateProgramList(byte[] programs)
        {
            // Null or longer than the cached list throws; an empty array passes and is sent.
            if (programs == null || programs.Length > _stationData.Settings.ConcatenateProgramList.Length)
            {
                ThrowExceptionProgramRange();
            }
            foreach (byte program in programs)
            {
                // Only the upper bound is checked, so 0 passes; with 35 slots, an entry of 36
                // throws.
                if (program > _stationData.Settings.Programs.Length)
                {
                    ThrowExceptionProgramRange();
                }
            }

            _sendFrame.WriteProgramList(programs, Priority.Hight);
            _sendFrame.ReadProgramList(Priority.Hight);
            WaitQueryTransaction(SetTransaction());
        }
        #endregion

        #region Station settings
        public override CLength.LengthUnit GetStationLengthUnits()
        {
            return _stationData.Settings.LengthUnit;
        }

        public override void SetStationLengthUnits(CLength.LengthUnit units)
        {
            // Unchanged units send nothing.
            if (_stationData.Settings.LengthUnit != units)
            {
                _sendFrame.WriteLengthUnit(units, Priority.Hight);
                _sendFrame.ReadLengthUnit(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override ControlModeConnection GetControlMode()
        {
            return _stationData.Status.ControlMode;
        }

        public override void SetControlMode(ControlModeConnection mode)
        {
            // Unchanged mode sends nothing.
            if (_stationData.Status.ControlMode != mode)
            {
                _sendFrame.WriteConnectStatus(mode, Priority.Hight);
                _sendFrame.ReadConnectStatus(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// The reset is queued before the parameters are read again, so the cache refreshes with
        /// the defaults.
        /// </summary>
        public override void SetDefaultStationParams()
        {
            // The reset goes first so that the reads UpdateStationParam queues return the
            // defaults; before Init, _updateData is null here.
            _sendFrame.ReadResetParam(Priority.Hight);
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

        public override StationError GetStationError()
        {
            return _stationData.Status.ErrorStation;
        }

        public override int NumPorts
        {
            // One element for this station, so Port values other than the first fail
            // CheckPortRange.
            get { return _portData.Length; }
        }

        public override int NumExtTc
        {
            get { return _externalTcData.Length; }
        }

        public override string GetStationName()
        {
            return _stationData.Settings.Name;
        }

        public override void SetStationName(string stationName)
        {
            // The name is validated before the comparison, so an invalid name throws even when it
            // matches the cache.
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
            get { return _stationData.Info.UUID; }
        }

        /// <summary>
        /// A fresh identifier is written and read back; UUID changes when the reply is parsed.
        /// </summary>
        public override void SetNewStationUUID()
        {
            // A new generator per call, so each call writes a newly generated identifier.
            var uuidGenerator = new UuidGenerator();
            uuidGenerator.NewGUIDS();
            _sendFrame.WriteDeviceUID(uuidGenerator.StationData, Priority.Hight);
            _sendFrame.ReadDeviceUID(Priority.Hight);
            WaitQueryTransaction(SetTransaction());
        }

        public override string GetStationPIN()
        {
            return _stationData.Settings.PIN;
        }

        /// <summary>
        /// Only a PIN of exactly 4 characters is sent; any other length does nothing.
        /// </summary>
        public override void SetStationPIN(string newPIN)
        {
            // A null PIN throws NullReferenceException at the Length access; the cached PIN
            // changes only when the read-back is parsed.
            if (newPIN.Length == 4 && _stationData.Settings.PIN != newPIN)
            {
                _sendFrame.WriteDevicePIN(newPIN, Priority.Hight);
                _sendFrame.ReadDevicePIN(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetStationPINEnabled()
        {
            return _stationData.Settings.PINEnabled;
        }

        public override void SetStationPINEnabled(OnOff onoff)
        {
            // Unchanged state sends nothing.
            if (_stationData.Settings.PINEnabled != onoff)
            {
                _sendFrame.WritePINEnabled(onoff, Priority.Hight);
                _sendFrame.ReadPINEnabled(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetStationBeep()
        {
            return _stationData.Settings.Beep;
        }

        public override void SetStationBeep(OnOff beep)
        {
            // Unchanged state sends nothing.
            if (_stationData.Settings.Beep != beep)
            {
                _sendFrame.WriteBeep(beep, Priority.Hight);
                _sendFrame.ReadBeep(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override CFeatures GetStationFeatures()
        {
            return _stationData.Info.Features;
        }
        #endregion

        #region Counters
        public override long GetPortToolTinLength(Port port)
        {
            CheckPortRange(port, NumPorts);
            // Total counters; the partial ones below come from PartialCounters and are the only
            // ones a reset clears.
            return _portData[(int)port].Counters.ContTinLength;
        }

        public override int GetPortToolPluggedMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContPlugMinutes;
        }

        public override int GetPortToolWorkMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContWorkMinutes;
        }

        public override int GetPortToolIdleMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContIdleMinutes;
        }

        public override int GetPortToolWorkCycles(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContWorkCycles;
        }

        public override long GetPortToolTinLengthPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContTinLength;
        }

        public override int GetPortToolPluggedMinutesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContPlugMinutes;
        }

        public override int GetPortToolWorkMinutesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkMinutes;
        }

        public override int GetPortToolIdleMinutesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContIdleMinutes;
        }

        public override int GetPortToolWorkCyclesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkCycles;
        }

        /// <summary>
        /// The port argument is not used: the station has one set of partial counters.
        /// </summary>
        public override void ResetStationCountersPartial(Port port)
        {
            // Only the partial counters are read back, since only they change.
            _sendFrame.ResetPartialCounters(Priority.Hight);
            _sendFrame.ReadCounters(CountersData.CounterTypes.PARTIAL_COUNTER, Priority.Hight);
            WaitQueryTransaction(SetTransaction());
        }
        #endregion

        #region Robot
        internal override CRobotData GetRobotConfiguration()
        {
            // Returns the cached object itself, not a copy.
            return _stationData.Settings.Robot;
        }

        internal override void SetRobotConfiguration(CRobotData robotData)
        {
            // Any one of the seven fields differing triggers the whole sequence; all equal sends
            // nothing.
            if (_stationData.Settings.Robot.Status != robotData.Status ||
                _stationData.Settings.Robot.Protocol != robotData.Protocol ||
                _stationData.Settings.Robot.Address != robotData.Address ||
                _stationData.Settings.Robot.Speed != robotData.Speed ||
                _stationData.Settings.Robot.DataBits != robotData.DataBits ||
                _stationData.Settings.Robot.StopBits != robotData.StopBits ||
                _stationData.Settings.Robot.Parity != robotData.Parity)
            {
                // The link settings can be changed only while the robot link is off; the status is
                // written last, so switching it on comes after the new settings.
                if (_stationData.Settings.Robot.Status == OnOff._OFF)
                {
                    // Skipped when the cached status is on: with the link on, a change of Address
                    // alone sends only the status write below.
                    _sendFrame.WriteRobotConfiguration(robotData, Priority.Hight);
                    _sendFrame.ReadRobotConfiguration(Priority.Hight);
                    WaitQueryTransaction(SetTransaction());
                }

                // Always sent once any field differs, even when the status is unchanged.
                _sendFrame.WriteRobotStatus(robotData.Status, Priority.Hight);
                _sendFrame.ReadRobotStatus(Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetRobotStatus()
        {
            return _stationData.Settings.Robot.Status;
        }
        #endregion

        /// <summary>
        /// Queues an acknowledgement mark after the frames queued so far; WaitQueryTransaction
        /// waits on the returned id.
        /// </summary>
        public override uint SetTransaction(Priority priority = Priority.Hight)
        {
            // The mark goes after everything already queued at that priority, so its id completes
            // only after them.
            return _sendFrame.MarkACK(priority);
        }

        private void ConnectionError()
        {
            // Identifies the station by the UUID held at the time of the error.
            StationDisconnectedEvent?.Invoke(UUID);
        }

        private void CheckProgramNumber(byte nbrProgram)
        {
            // Valid numbers are 1 to Programs.Length; 0 throws.
            if (nbrProgram < 1 || nbrProgram > _stationData.Settings.Programs.Length)
            {
                ThrowExceptionProgramRange();
            }
        }

        private static ushort ToTenths(double value)
        {
            // Convert.ToUInt16 throws OverflowException outside 0 to 65535: 6553.5 gives 65535 and
            // is sent, 6553.6 gives 65536 and throws, -0.1 gives -1 and throws.
            return Convert.ToUInt16(Math.Round(value * 10));
        }

        private static CLength CopyLength(CLength length)
        {
            // A new CLength carrying the same millimetres, so callers never hold the cached
            // instance.
            CLength copy = new CLength();
            copy.InMillimeters(length.ToMillimeters());
            return copy;
        }

        #region Firmware update
        public override void UpdateMicrosFirmware(string softwareVersion, string model, byte[] firmware)
        {
            // The feature flag is checked before anything is announced or sent.
            CheckFeature(_stationData.Info.Features.FirmwareUpdate);

            var stationEvent = new StationEvent() { StationId = UUID };
            // The in-progress notice goes out before flashing starts, even if the call below is
            // ignored because an update is already running.
            stationEvent.Events.Add(("update_in_progress", true));
            StationMessageMonitor.GetInstance().Send(stationEvent);

            // Reset before the start, so the first nonzero report of this update is always sent.
            _updateProgressLatValue = 0;

            // Created once, so later updates do not attach the handlers twice.
            if (_updateFirmware02 == null)
            {
                // The cast is needed because _receiveFrame is held as its base type; it is always
                // a ReceiveFrame02_SF here because InitializeCom created it.
                _updateFirmware02 = new CUpdateFirmware02(UUID, (ReceiveFrame02_SF)_receiveFrame, _sendFrame);
                _updateFirmware02.UpdateMicroFirmwareFinished += Event_UpdateMicroFirmwareFinished;
                _updateFirmware02.ProgressChanged += Event_UpdateProgressChanged;
            }

            // Returns at once: CUpdateFirmware02 runs the flashing on a background task and
            // reports through the two handlers attached above.
            _updateFirmware02.UpdateMicrosFirmware(_stationNumDevice, softwareVersion, _stationData.Info.Version_Hardware, _stationData.Info.Protocol, model, firmware);
        }

        private void Event_UpdateMicroFirmwareFinished(string _UUID)
        {
            // Sent before the finished event drops the station (MILEVIA_API passes on events of
            // stations it holds only).
            var stationEvent = new StationEvent() { StationId = _UUID };
            // Runs on the updater's background task, whether the flashing succeeded or not.
            stationEvent.Events.Add(("update_in_progress", false));
            StationMessageMonitor.GetInstance().Send(stationEvent);

            // Raised after the notice, so listeners see update_in_progress false before the
            // station is dropped.
            UpdateMicroFirmwareFinishedEvent?.Invoke(_UUID);
        }

        private void Event_UpdateProgressChanged(int progress)
        {
            // Capped at 100 and sent only when it changes.
            progress = Math.Min(progress, 100);
            // Reports of 3, 3, 4 send 3 and then 4; anything above 100 is sent as 100.
            if (progress != _updateProgressLatValue)
            {
                _updateProgressLatValue = progress;
                var stationEvent = new StationEvent() { StationId = UUID };
                stationEvent.Events.Add(("update_in_progress_value", progress));
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }

        public override bool IsUpdating()
        {
            // False until the first update has created the updater.
            return _updateFirmware02 != null && _updateFirmware02.IsUpdating;
        }

        public override int GetUpdaterPogress()
        {
            // 0 until the first update has created the updater.
            return _updateFirmware02 == null ? 0 : _updateFirmware02.GetUpdaterPogress();
        }
        #endregion
    }
}
