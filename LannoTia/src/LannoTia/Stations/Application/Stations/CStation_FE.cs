using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Search.Domain;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Application.Events;
using LannoTia.Stations.Application.Frames.Receive;
using LannoTia.Stations.Application.Frames.Send;
using LannoTia.Stations.Application.UpdateData;
using LannoTia.Stations.Application.UpdateFirmware;
using LannoTia.Stations.Application.Uuid;
using LannoTia.Stations.Domain;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Features;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Peripherals;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using static LannoTia.Stations.Domain.Ports.CStationTools;
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace LannoTia.Stations.Application.Stations
{
    /// <summary>
    /// Access to FE line stations from upper layers.
    /// </summary>
    internal class CStation_FE : Station
    {
        #region Constants
        private const int MIN_STATION_SELECTED_FLOW = 450;
        private const int MAX_STATION_SELECTED_FLOW = 580;
        #endregion

        #region Attributes
        /// <summary>
        /// Object to send frames over communication.
        /// </summary>
        private SendFrame02_FE _sendFrame;
        /// <summary>
        /// Variable to check a valid firmware upgrade of this station
        /// </summary>
        private int _updateProgressLatValue;
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Constructor. Creates a CStation_FE object.
        /// </summary>
        /// <param name="connectionData">Connection data of this Station.</param>
        /// <param name="station_Com">Station communication object.</param>
        public CStation_FE(ConnectionConfiguration connectionData, StationCom station_Com) : base(connectionData, station_Com)
        {
            _stationData.Info.StationType = LannoTia.Stations.Domain.Station.eStationType.FE;
            InitializeCom();
        }


        public override void Dispose()
        {
            // The update-data object exists only after Init, so it may be null here.
            _updateData?.Dispose();
            _sendFrame.Dispose();
            _station_Com.Dispose();
        }

        /// <summary>
        /// Method to initialize Communication Manager and protocol object.
        /// </summary>
        private void InitializeCom()
        {
            // The receive frame is created before the send frame and before the connection-error
            // hook, so replies to the first query have a handler.
            _receiveFrame = new ReceiveFrame02_FE(_stationData, _externalTcData, _portData, _station_Com, _stationNumDevice);
            _receiveFrame.EndedTransaction += AddEndedTransaction;
            _sendFrame = new SendFrame02_FE(_stationData, _portData, _station_Com, _stationNumDevice);
            _station_Com.ConnectionError += ConnectionError;

            //Checking WR protocol functionality
            _sendFrame.ReadDeviceUID(StationFrame.Priority.Hight);
            // The station counts as Connected only when the UUID can be set from the read just
            // queued; otherwise State is left as the base class set it.
            if (TrySetUUID())
            {
                State = StationState.Connected;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Method to initialize the Station writing initial values and launching an update data thread.
        /// </summary>
        public override void Init()
        {
            _updateData = new UpdateData_FE(_station_Com, _sendFrame, _stationData, _portData);
            // Blocks until the initial data has been received, then waits on an acknowledged
            // transaction so that every queued request has completed before Init returns.
            WaitDataInitialized();
            WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
        }

        /// <summary>
        /// Method to change station State from BootLoaderMode to ConnectedState
        /// </summary>
        public override void EndBootloader()
        {
            _sendFrame.EndBootloader(StationFrame.Priority.Hight);
        }

        /// <summary>
        /// Method to get current suction level of the Station.
        /// </summary>
        /// <returns>Suction level of the Station.</returns>
        public override SuctionLevel GetPortSuctionLevel(Port Port)
        {
            base.CheckPortRange(Port, NumPorts);
            return (_portData[(int)Port].ToolStatus.SuctionLevel);
        }

        /// <summary>
        /// Method to set suction level of the Station.
        /// </summary>
        /// <param name="Port">Port to set Suction Level</param>
        /// <param name="level">SuctionLevel to be set.</param>
        public override void SetPortSuctionLevel(Port Port, SuctionLevel level)
        {
            base.CheckPortRange(Port, NumPorts);
            // Writes are skipped when the cached value already matches. Otherwise each write is
            // followed by a read so the cache is refreshed from the device, and the call blocks
            // until the transaction is acknowledged.
            if (_portData[(int)Port].ToolStatus.SuctionLevel != level)
            {
                this._sendFrame.WriteSuctionLevel(level, StationFrame.Priority.Hight);
                this._sendFrame.ReadSuctionLevel(StationFrame.Priority.Hight);
                WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
            }
        }

        /// <summary>
        /// Gets the Actual Flow of the station.
        /// </summary>
        /// <param name="Port">Port to get Flow from.</param>
        /// <returns>Actual Flow</returns>
        public override int GetPortActualFlow(Port Port)
        {
            base.CheckPortRange(Port, NumPorts);
            return _portData[(int)Port].ToolStatus.Flow_x_Mil;
        }

        /// <summary>
        /// Gets the Speed_RPM of the FE station.
        /// </summary>
        /// <returns>Speed_RPM in RPM.</returns>
        public override int GetPortSpeed_RPM(Port Port)
        {
            base.CheckPortRange(Port, NumPorts);
            return _portData[(int)Port].ToolStatus.Speed_RPM;
        }

        /// <summary>
        /// Gets Selected Flow, it is also used for firmware version under 2.05
        /// </summary>
        /// <param name="Port">Port Number</param>
        /// <returns>Get Selected Flow</returns>
        public override int GetPortToolSelectedFlow(Port Port)
        {
            base.CheckPortRange(Port, NumPorts);
            float rangeMax_Min;
            int flowSel;
            // Scale factor between the feature flow range and the fixed device range of 130 raw
            // steps; the float cast keeps the division from truncating to an integer.
            rangeMax_Min = (_stationData.Info.Features.MaxFlow - _stationData.Info.Features.MinFlow) / (float)(MAX_STATION_SELECTED_FLOW - MIN_STATION_SELECTED_FLOW);
            // Maps the raw selected-flow value from the 450..580 device range onto the
            // MinFlow..MaxFlow feature range, then rounds to the nearest hundred. Example: with
            // MinFlow 0 and MaxFlow 13000, each raw step is 100, so raw 515 gives 6500.
            flowSel = (int)(Math.Round((((_portData[(int)Port]).ToolStatus.SelectedFlow_x_Mil - MIN_STATION_SELECTED_FLOW) * rangeMax_Min + _stationData.Info.Features.MinFlow) / 100.0, 0) * 100);
            return (flowSel);
        }

        /// <summary>
        /// Sets the value of Selects Flow, it is also used for firmware version under 2.05
        /// </summary>
        /// <param name="Port">Port number</param>
        /// <param name="value">Value to be set.</param>
        public override void SetPortToolSelectedFlow(Port Port, int value)
        {
            base.CheckPortRange(Port, NumPorts);
            float rangeMax_Min;
            int flowSel;
            // Same scale factor as the getter; both must stay in step so that set and get use the
            // same mapping.
            rangeMax_Min = (_stationData.Info.Features.MaxFlow - _stationData.Info.Features.MinFlow) / (float)(MAX_STATION_SELECTED_FLOW - MIN_STATION_SELECTED_FLOW);
            // Inverse of the read mapping: a user flow goes back to the 450..580 device range. The
            // cast truncates, so a read-back value may differ from the value set by up to one raw
            // step before rounding to hundreds.
            flowSel = (int)((value - _stationData.Info.Features.MinFlow) / rangeMax_Min) + MIN_STATION_SELECTED_FLOW;
            if ((_portData[(int)Port]).ToolStatus.SelectedFlow_x_Mil != flowSel)
            {
                _sendFrame.WriteSelectFlow(flowSel, StationFrame.Priority.Hight);
                _sendFrame.ReadSelectFlow(StationFrame.Priority.Hight);
                WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
            }
        }


        /// <summary>
        /// Gets the StandInake of the Station
        /// </summary>
        /// <param name="Port">Port to get stand Intake</param>
        /// <returns>Standintake of the FE station</returns>
        public override int GetPortStandIntakes(Port Port)
        {
            base.CheckPortRange(Port, NumPorts);
            return _portData[(int)Port].ToolStatus.StandIntakes;
        }

        /// <summary>
        /// Sets the intakes of the stand.
        /// </summary>
        /// <param name="Port">Port to set the standIntakes</param>
        /// <param name="intakes">New intakes to set</param>
        public override void SetPortStandIntakes(Port Port, int intakes)
        {
            base.CheckPortRange(Port, NumPorts);
            if ((_portData[(int)Port].ToolStatus.StandIntakes != intakes))
            {
              this._sendFrame.WriteStandIntakes(Port, intakes, StationFrame.Priority.Hight);
              this._sendFrame.ReadStandIntakes(Port, StationFrame.Priority.Hight);
              WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
            }
        }

        /// <summary>
        /// Gets Suction Activation in Work or Station
        /// </summary>
        /// <param name="Port">Port to get Suction activation</param>
        /// <param name="intake">[0]Work [1]Stand</param>
        /// <returns>Suction Activation: [0]OFF [1]ON</returns>
        public override OnOff GetPortIntakeActivation(Port Port, ToolStatus_FE intake)
        {
            base.CheckPortRange(Port, NumPorts);
            OnOff Return = OnOff._OFF;
            // Any intake value other than WORK or STAND returns OFF.
            switch (intake)
            {
                case ToolStatus_FE.WORK:
                    Return = _portData[(int)Port].ToolStatus.IntakeActivationWork;
                    break;
                case ToolStatus_FE.STAND:
                    Return = _portData[(int)Port].ToolStatus.IntakeActivationStand;
                    break;
            }
            return Return;
        }

        /// <summary>
        /// Sets Suction Activation in Work
        /// </summary>
        /// <param name="Port">Port to get Suction activation</param>
        /// <param name="activated">[0]OFF [1]ON</param>
        public override void SetPortWorkIntakeActivation(Port Port, OnOff activated)
        {
            base.CheckPortRange(Port, NumPorts);
            // No comparison with the cached value here, so the frames are always sent.
            _sendFrame.WriteWorkIntakeActivation(Port, activated, StationFrame.Priority.Hight);
            this._sendFrame.ReadIntakeActivation(Port, ToolStatus_FE.WORK, StationFrame.Priority.Hight);
            WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
        }

        /// <summary>
        /// Gets delay to stop suction from stand
        /// </summary>
        /// <param name="Port">Port to get suction delay</param>
        /// <param name="intake">The intake [0]Work [1]Stand</param>
        /// <returns>Delay</returns>
        public override int GetPortSuctionDelay(Port Port, ToolStatus_FE intake)
        {
            base.CheckPortRange(Port, NumPorts);
            int delay = 0;
            // Any intake value other than WORK or STAND returns 0.
            switch (intake)
            {
                case ToolStatus_FE.WORK:
                    delay = _portData[(int)Port].ToolStatus.SuctionDelayWork;
                    break;
                case ToolStatus_FE.STAND:
                    delay = _portData[(int)Port].ToolStatus.SuctionDelayStand;
                    break;
            }
            return delay;

        }

        /// <summary>
        /// Sets the delay to stop suction from stand.
        /// </summary>
        /// <param name="Port">Port to set the suction delay</param>
        /// <param name="intake">The intake [0]Work [1]Stand</param>
        /// <param name="delay">The delay</param>
        public override void SetPortSuctionDelay(Port Port, ToolStatus_FE intake, int delay)
        {
            base.CheckPortRange(Port, NumPorts);
            
            // Compares against the cached delay of the intake being set. Any intake value other
            // than WORK is compared with the stand delay.
            if (((intake == ToolStatus_FE.WORK ? _portData[(int)Port].ToolStatus.SuctionDelayWork : _portData[(int)Port].ToolStatus.SuctionDelayStand) != delay))
            {
                this._sendFrame.WriteSuctionDelay(Port, intake, delay, StationFrame.Priority.Hight);
                this._sendFrame.ReadSuctionDelay(Port, intake, StationFrame.Priority.Hight);
                WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
            }
        }

        /// <summary>
        /// Gets the time to stop suction mode.
        /// </summary>
        /// <param name="Port">Port to get time to stop suction</param>
        /// <param name="intake">The intake [0]Work [1]Stand</param>
        /// <returns>Time to stop suction</returns>
        public override int GetPortTimeToStopSuction(Port Port, ToolStatus_FE intake)
        {
            base.CheckPortRange(Port, NumPorts);
            int timeToStopSuction = 0;
            switch (intake)
            {
                case ToolStatus_FE.WORK:
                    timeToStopSuction = _portData[(int)Port].ToolStatus.TimeToStopSuctionWork;
                    break;
                case ToolStatus_FE.STAND:
                    timeToStopSuction = _portData[(int)Port].ToolStatus.TimeToStopSuctionStand;
                    break;
            }
            return timeToStopSuction;
        }

        /// <summary>
        /// Gets activation pedal status
        /// </summary>
        /// <param name="Port">Port to get Pedal activation</param>
        /// <returns>[0]OFF [1]ON_ENTER_WORK [2]ON_ENTER_WORK_AND_EXIT_STAND</returns>
        public override CPeripheralData.PedalAction GetPortActivationPedal(Port Port)
        {
            base.CheckPortRange(Port, NumPorts);
            return _portData[(int)Port].ToolStatus.PedalActivation;
        }

        /// <summary>
        /// Sets activation pedal status
        /// </summary>
        /// <param name="Port">Port to set Pedal activation.</param>
        /// <param name="activation">[0]OFF [1]ON_ENTER_WORK [2]ON_ENTER_WORK_AND_EXIT_STAND</param>
        public override void SetPortActivationPedal(Port Port, CPeripheralData.PedalAction activation)
        {
            base.CheckPortRange(Port, NumPorts);
            if ((_portData[(int)Port].ToolStatus.PedalActivation != activation))
            {
                this._sendFrame.WriteActivationPedal(Port, activation, StationFrame.Priority.Hight);
                this._sendFrame.ReadActivationPedal(Port, StationFrame.Priority.Hight);
                WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
            }
        }

        /// <summary>
        /// Gets Pedal Mode Working.
        /// </summary>
        /// <param name="Port">Port to get pedal mode</param>
        /// <returns>Pedal Mode</returns>
        public override CPeripheralData.PedalMode GetPortPedalMode(Port Port)
        {
            base.CheckPortRange(Port, NumPorts);
            return _portData[(int)Port].ToolStatus.PedalMode;
        }

        /// <summary>
        /// Sets pedal mode.
        /// </summary>
        /// <param name="Port">Port to set pedal mode</param>
        /// <param name="mode">Mode to set.</param>
        public override void SetPortPedalMode(Port Port, CPeripheralData.PedalMode mode)
        {
            base.CheckPortRange(Port, NumPorts);
            if (_portData[(int)Port].ToolStatus.PedalMode != mode)
            {
                this._sendFrame.WritePedalMode(Port,mode, StationFrame.Priority.Hight);
                this._sendFrame.ReadPedalMode(Port, StationFrame.Priority.Hight);
                WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
            }
        }

        /// <summary>
        /// Gets filter status.
        /// </summary>
        /// <returns>Filter status value.</returns>
        public override int GetPortFilterStatus(Port Port)
        {
            base.CheckPortRange(Port, NumPorts);
            return _portData[(int)Port].ToolStatus.FilterStatus;
        }

        /// <summary>
        /// Resets the filter status.
        /// </summary>
        public override void SetPortResetFilter(Port Port)
        {
            base.CheckPortRange(Port, NumPorts);
            // Sends the reset request, then reads the filter status so the cache reflects the
            // reset. The port is only range-checked; the frames carry no port.
            this._sendFrame.ReadResetFilter(StationFrame.Priority.Hight);
            this._sendFrame.ReadFilterStatus(StationFrame.Priority.Hight);
            WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
        }

        /// <summary>
        /// Gets Pedal Connected status
        /// </summary>
        /// <returns>[0]OFF [1]ON</returns>
        public override OnOff GetPortPedalConnectedStatus(Port Port)
        {
            base.CheckPortRange(Port, NumPorts);
            return _portData[(int)Port].ToolStatus.PedalConnected;
        }

        /// <summary>
        /// Method to obtain status of remote Connection.
        /// </summary>
        /// <returns>Connection status.</returns>
        public override ControlModeConnection GetControlMode()
        {
            return _stationData.Status.ControlMode;
        }

        /// <summary>
        /// Method to change status of remote connection.
        /// </summary>
        /// <param name="mode">New Connection status.</param>
        public override void SetControlMode(ControlModeConnection mode)
        {
            if (_stationData.Status.ControlMode != mode)
            {
                this._sendFrame.WriteConnectStatus(mode, StationFrame.Priority.Hight);
                this._sendFrame.ReadConnectStatus(StationFrame.Priority.Hight);
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Restores Station to Factory Defaults.
        /// </summary>
        public override void SetDefaultStationParams()
        {
            // The reset is queued before the station parameters are re-read, so the cache
            // refreshes with the defaults inside the same transaction.
            this._sendFrame.ReadResetParam(StationFrame.Priority.Hight);
            _updateData.UpdateStationParam();
            WaitQueryTransaction(SetTransaction());
        }

        /// <summary>
        /// Gets the Protocol from the Station
        /// </summary>
        /// <returns>The Protocol of the Station.</returns>
        public override string GetStationProtocol()
        {
            return (_stationData.Info.Protocol);
        }

        /// <summary>
        /// Gets the model from the Station.
        /// </summary>
        /// <returns>The model of the station</returns>
        public override string GetStationModel()
        {
            return (_stationData.Info.Model);
        }

        /// <summary>
        /// Gets the modelType from the Station.
        /// </summary>
        /// <returns>The modelType of the station</returns>
        public override string GetStationModelType()
        {
            return (_stationData.Info.ModelType);
        }

        /// <summary>
        /// Gets ModelVersion from the Station.
        /// </summary>
        /// <returns>The model version of the station</returns>
        public override int GetStationModelVersion()
        {
            return (_stationData.Info.ModelVersion);
        }

        /// <summary>
        /// Gets the Hardware Version from the Station.
        /// </summary>
        /// <returns>The HW version of the station.</returns>
        public override string GetStationHWversion()
        {
            return (_stationData.Info.Version_Hardware);
        }

        /// <summary>
        /// Gets the Software Version from the Station.
        /// </summary>
        /// <returns>The SW version of the station.</returns>
        public override string GetStationSWversion()
        {
            return (_stationData.Info.Version_Software);
        }

        /// <summary>
        /// Gets the Station Error.
        /// </summary>
        /// <returns>Station error.</returns>
        public override StationError GetStationError()
        {
            return _stationData.Status.ErrorStation;
        }

        /// <summary>
        /// Gets all the Station tools that are connected.
        /// </summary>
        /// <returns>List with all connected tools.</returns>
        public override GenericStationTools[] GetStationTools()
        {
            // This station type exposes no tool list, so an empty array is always returned.
            return Array.Empty<GenericStationTools>();
        }

        /// <summary>
        /// Gets Number of Ports.
        /// </summary>
        /// <returns>Number of ports</returns>
        public override int NumPorts
        {
            get
            {
                return (_portData.Length);
            }
        }

        /// <summary>
        /// Gets Number of External Tc.
        /// </summary>
        /// <returns>Number of External Tc</returns>
        public override int NumExtTc
        {
            get
            {
                return (_externalTcData.Length);
            }
        }

        /// <summary>
        /// Method to obtain name of WR.
        /// </summary>
        /// <returns>Name.</returns>
        public override string GetStationName()
        {
            return _stationData.Settings.Name;
        }

        /// <summary>
        /// Method to change name of WR.
        /// </summary>
        /// <param name="stationName">New Name.</param>
        public override void SetStationName(string stationName)
        {
            // The name is validated before it is compared or written.
            this.CheckStationName(stationName);
            if (_stationData.Settings.Name != stationName)
            {
                this._sendFrame.WriteDeviceName(stationName, StationFrame.Priority.Hight);
                this._sendFrame.ReadDeviceName(StationFrame.Priority.Hight);
                WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
            }
        }

        /// <summary>
        /// Gets UUID of the station
        /// </summary>
        /// <returns>UUID</returns>
        public override string UUID => _stationData.Info.UUID;

        /// <summary>
        /// Sets new UUID to this station.
        /// </summary>
        public override void SetNewStationUUID()
        {
            // A fresh identifier is generated, written, and read back, so UUID reflects the
            // device's stored value after the wait.
            UuidGenerator uid = new UuidGenerator();
            uid.NewGUIDS();
            this._sendFrame.WriteDeviceUID(uid.StationData, StationFrame.Priority.Hight);
            this._sendFrame.ReadDeviceUID(StationFrame.Priority.Hight);
            WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
        }

        /// <summary>
        /// Gets PIN of the FE station
        /// </summary>
        /// <returns>PIN</returns>
        public override string GetStationPIN()
        {
            return _stationData.Settings.PIN;
        }

        /// <summary>
        /// Sets PIN in the FE station
        /// </summary>
        /// <param name="newPIN">New PIN of 4 characters</param>
        public override void SetStationPIN(string newPIN)
        {
            // PINs that are not exactly 4 characters are ignored without an error. A null PIN
            // throws on the Length access.
            if (newPIN.Length == 4)
            {
                if (_stationData.Settings.PIN != newPIN)
                {
                    _sendFrame.WriteDevicePIN(newPIN, StationFrame.Priority.Hight);
                    _sendFrame.ReadDevicePIN(StationFrame.Priority.Hight);
                    WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
                }
            }
        }

        /// <summary>
        /// Gets Beep of the station.
        /// </summary>
        /// <returns>Beep</returns>
        public override OnOff GetStationBeep()
        {
            return _stationData.Settings.Beep;
        }

        /// <summary>
        /// Sets Beep in the station.
        /// </summary>
        /// <param name="beep">Beep</param>
        public override void SetStationBeep(OnOff beep)
        {
            if (_stationData.Settings.Beep != beep)
            {
                _sendFrame.WriteBeep(beep, StationFrame.Priority.Hight);
                _sendFrame.ReadBeep(StationFrame.Priority.Hight);
                WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
            }
        }

        /// <summary>
        /// Station Parameter Continuous Suction: Gets Actual Status.
        /// </summary>
        /// <returns>Continuous Suction</returns>
        public override OnOff GetContinuousSuction()
        {
            return _stationData.Settings.ContinuousSuction;
        }

        /// <summary>
        /// Station Parameter Continuous Suction: Sets Actual Status.
        /// </summary>
        public override void SetContinuousSuction(OnOff suction)
        {
            if (_stationData.Settings.ContinuousSuction != suction)
            {
                _sendFrame.WriteContinuousSuction(suction, StationFrame.Priority.Hight);
                _sendFrame.ReadContinuousSuction(StationFrame.Priority.Hight);
                WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
            }
        }

        /// <summary>
        /// Method to change working intakes of the stand.
        /// </summary>
        /// <param name="intakes">New working intakes (1, 2 or 4)</param>
        public override void SetPortWorkIntakes(int intakes)
        {
            // Only 1, 2 or 4 intakes are accepted; any other value throws before the feature check
            // and before any frame is sent.
            if (intakes != 1 && intakes != 2 && intakes != 4)
            {
                ThrowExceptionPortRange();
            }
            base.CheckFeature(_stationData.Info.Features.SwitchablePorts);
            _sendFrame.WriteWorkIntakes(intakes, StationFrame.Priority.Hight);
            // Changing the working intakes is reported as a disconnection, so upper layers drop
            // this station and rediscover it. No read-back or transaction wait follows the write.
            StationDisconnectedEvent?.Invoke(UUID);
        }

        /// <summary>
        /// Gets minutes plugged in the port of the station.
        /// </summary>
        /// <param name="port">Port</param>
        /// <returns>Plugged minutes to the port selected</returns>
        public override int GetPortToolPluggedMinutes(Port port)
        {
            base.CheckPortRange(port, NumPorts);
            return (_portData[(int)port].Counters.ContPlugMinutes);
        }

        /// <summary>
        /// Gets minutes on idle from the port of the station.
        /// </summary>
        /// <param name="port">Port</param>
        /// <returns>Minutes on idle to the port selected</returns>
        public override int GetPortToolIdleMinutes(Port port)
        {
            base.CheckPortRange(port, NumPorts);

            return (_portData[(int)port].Counters.ContIdleMinutes);
        }

        /// <summary>
        /// Gets intake work minutes on suction of the port of the station.
        /// </summary>
        /// <param name="port">Port</param>
        /// <returns>Work intake minutes on suction to the port selected</returns>
        public override int GetPortToolWorkIntakeMinutes(Port port)
        {
            base.CheckPortRange(port, NumPorts);
            return (_portData[(int)port].Counters.ContWorkIntakeMinutes);
        }

        /// <summary>
        /// Gets intake stand minutes on suction of the port of the station.
        /// </summary>
        /// <param name="port">Port</param>
        /// <returns>Stand intake minutes on suction to the port selected</returns>
        public override int GetPortToolStandIntakeMinutes(Port port)
        {
            base.CheckPortRange(port, NumPorts);
            return (_portData[(int)port].Counters.ContStandIntakeMinutes);
        }

        /// <summary>
        /// Gets work cycles on suction of the port of the station.
        /// </summary>
        /// <param name="port">Port</param>
        /// <returns>Work cycles to the port selected</returns>
        public override int GetPortToolWorkCycles(Port port)
        {
            base.CheckPortRange(port, NumPorts);
            return (_portData[(int)port].Counters.ContWorkCycles);
        }

        /// <summary>
        /// Reset the global station counters.
        /// </summary>
        internal void ResetStationCounters()
        {
            // Sends the reset and then re-reads the counters, but does not wait for the
            // transaction, so the cached counters may be stale when this returns.
            this._sendFrame.ReadResetCounters(CountersData.CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Hight);
            this._sendFrame.ReadCounters(CountersData.CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Hight);
        }

        /// <summary>
        /// Gets minutes plugged in the port of the station.
        /// </summary>
        /// <param name="port">Port</param>
        /// <returns>Plugged minutes partial to the port selected</returns>
        public override int GetPortToolPluggedMinutesPartial(Port port)
        {
            base.CheckPortRange(port, NumPorts);
            return (_portData[(int)port].PartialCounters.ContPlugMinutes);
        }

        /// <summary>
        /// Gets minutes on idle from the port of the station.
        /// </summary>
        /// <param name="port">Port</param>
        /// <returns>Minutes on idle partial to the port selected</returns>
        public override int GetPortToolIdleMinutesPartial(Port port)
        {
            base.CheckPortRange(port, NumPorts);
            return (_portData[(int)port].PartialCounters.ContIdleMinutes);
        }

        /// <summary>
        /// Gets intake work minutes on suction of the port of the station.
        /// </summary>
        /// <param name="port">Port</param>
        /// <returns>Work intake minutes on suction partial to the port selected</returns>
        public override int GetPortToolWorkIntakeMinutesPartial(Port port)
        {
            base.CheckPortRange(port, NumPorts);
            return (_portData[(int)port].PartialCounters.ContWorkIntakeMinutes);
        }

        /// <summary>
        /// Gets intake stand minutes on suction of the port of the station.
        /// </summary>
        /// <param name="port">Port</param>
        /// <returns>Stand intake minutes on suction partial to the port selected</returns>
        public override int GetPortToolStandIntakeMinutesPartial(Port port)
        {
            base.CheckPortRange(port, NumPorts);
            return (_portData[(int)port].PartialCounters.ContStandIntakeMinutes);
        }

        /// <summary>
        /// Gets work cycles on suction of the port of the station.
        /// </summary>
        /// <param name="port">Port</param>
        /// <returns>Work cycles partial to the port selected</returns>
        public override int GetPortToolWorkCyclesPartial(Port port)
        {
            base.CheckPortRange(port, NumPorts);
            return (_portData[(int)port].PartialCounters.ContWorkCycles);
        }

        /// <summary>
        /// Reset the partial station counters.
        /// </summary>
        public override void ResetStationCountersPartial(Port port)
        {
            // The port argument is not used; the reset applies to the station's partial counters.
            // As with the global reset, nothing waits for the transaction.
            this._sendFrame.ReadResetCounters(CountersData.CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Hight);
            this._sendFrame.ReadCounters(CountersData.CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Hight);
        }

        /// <summary>
        /// Gets the configuration oft he current robot communication.
        /// </summary>
        /// <returns>Data structure with all the configuration</returns>
        internal override LannoTia.Stations.Domain.Station.CRobotData GetRobotConfiguration()
        {
            return _stationData.Settings.Robot;
        }

        /// <summary>
        /// Sets the configuration to the current robot communication.
        /// </summary>
        /// <param name="robotData">Data structure with all the configuration</param>
        internal override void SetRobotConfiguration(LannoTia.Stations.Domain.Station.CRobotData robotData)
        {
            // Frames are sent only when at least one robot field differs from the cached settings,
            // so an unchanged configuration causes no traffic.
            if ((_stationData.Settings.Robot.Status != robotData.Status) ||
                (_stationData.Settings.Robot.Protocol != robotData.Protocol) ||
                (_stationData.Settings.Robot.Address != robotData.Address) ||
                (_stationData.Settings.Robot.Speed != robotData.Speed) ||
                (_stationData.Settings.Robot.DataBits != robotData.DataBits) ||
                (_stationData.Settings.Robot.StopBits != robotData.StopBits) ||
                (_stationData.Settings.Robot.Parity != robotData.Parity))
            {
                // The configuration frame is written only while the current status is OFF, so it
                // lands before any status change that follows.
                if (_stationData.Settings.Robot.Status == OnOff._OFF)
                {
                    _sendFrame.WriteRobotConfiguration(robotData, StationFrame.Priority.Hight);
                    this._sendFrame.ReadRobotConfiguration(StationFrame.Priority.Hight);
                    WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
                }
                //The robotStatus is set after the rest of configuration due to 
                //in ON mode the configuration could not be changed.
                _sendFrame.WriteRobotStatus(robotData.Status, StationFrame.Priority.Hight);
                this._sendFrame.ReadRobotStatus(StationFrame.Priority.Hight);
                WaitQueryTransaction(SetTransaction(StationFrame.Priority.Hight));
            }
        }
        /// <summary>
        /// Gets the status of the robot communication.
        /// </summary>
        /// <returns>Robot communication status</returns>
        public override OnOff GetRobotStatus()
        {
            return _stationData.Settings.Robot.Status;
        }

        /// <summary>
        /// Gets the features of the Station
        /// </summary>
        /// <returns>Station features</returns>
        public override CFeatures GetStationFeatures()
        {
            return _stationData.Info.Features;
        }

        /// <summary>
        /// Method that sets every information requested at once.
        /// </summary>
        public override uint SetTransaction(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Marks the end of the queued requests and returns the transaction id that
            // WaitQueryTransaction blocks on.
            return _sendFrame.MarkACK(priority);
        }

        private void ConnectionError()
        {
            StationDisconnectedEvent?.Invoke(UUID);
        }

        /// <summary>
        /// Update the firmware of the station.
        /// </summary>
        /// <param name="softwareVersion">Software version of the firmware.</param>
        /// <param name="model">Model of the station.</param>
        /// <param name="firmware">Firmware content.</param>
        public override void UpdateMicrosFirmware(string softwareVersion, string model, byte[] firmware)
        {
            // Throws before any event or frame is sent when the station lacks the firmware-update
            // feature.
            CheckFeature(_stationData.Info.Features.FirmwareUpdate);
            StationEvent stationMessage = new StationEvent() { StationId = UUID };
            // Listeners are told an update has started before any firmware data is sent; the
            // matching false flag is sent when the updater reports it has finished.
            stationMessage.Events.Add(("update_in_progress", true));
            StationMessageMonitor.GetInstance().Send(stationMessage);
            // The last reported progress is reset so the first progress event of this update is
            // always sent.
            _updateProgressLatValue = 0;
            //Data Process
            if (this._updateFirmware02 == null)
            {
                this._updateFirmware02 = new CUpdateFirmware02(UUID, (ReceiveFrame02_FE)_receiveFrame, _sendFrame);
                this._updateFirmware02.UpdateMicroFirmwareFinished += Event_UpdateMicroFirmwareFinished;
                this._updateFirmware02.ProgressChanged += Event_UpdateProgressChanged;
            }
            this._updateFirmware02.UpdateMicrosFirmware((int)_stationNumDevice, softwareVersion, _stationData.Info.Version_Hardware, _stationData.Info.Protocol, model, firmware);
        }

        private void Event_UpdateMicroFirmwareFinished(string _UUID)
        {
            // Sent before the finished event drops the station (MILEVIA_API passes on events of
            // stations it holds only).
            StationEvent stationMessage = new StationEvent() { StationId = _UUID };
            stationMessage.Events.Add(("update_in_progress", false));
            StationMessageMonitor.GetInstance().Send(stationMessage);
            UpdateMicroFirmwareFinishedEvent?.Invoke(_UUID);
        }

        private void Event_UpdateProgressChanged(int progress)
        {
            // Progress is capped at 100, and an event is sent only when the capped value changes,
            // so repeated reports of the same percentage do not flood the monitor.
            progress = Math.Min(progress, 100);
            if (progress != _updateProgressLatValue)
            {
                _updateProgressLatValue = progress;
                StationEvent stationMessage = new StationEvent() { StationId = UUID };
                stationMessage.Events.Add(("update_in_progress_value", progress));
                StationMessageMonitor.GetInstance().Send(stationMessage);
            }
        }

        /// <summary>
        /// Method to check if firmware is being transfered.
        /// </summary>
        /// <returns>Is trasfering a file.</returns>
        public override bool IsUpdating()
        {
            bool ret = false;
            if (_updateFirmware02 != null)
                ret = _updateFirmware02.IsUpdating;
            return ret;
        }

        public override int GetUpdaterPogress()
        {
            int ret = 0;
            if (_updateFirmware02 != null)
                ret = _updateFirmware02.GetUpdaterPogress();
            return ret;
        }
        #endregion
    }
}
