/*
 * Defines the abstract base for a connected station. The constructor records the connection
 * parameters and parses the model string into model, type and version. It then derives the feature
 * set and sizes the per-port tool settings and external thermocouple slots from that model.
 * Subclasses supply Init, SetTransaction, UUID and the device commands; in this base most getters
 * return a neutral default, while setters and several getters throw the generic not-supported
 * exception. Completed command transactions are recorded through AddEndedTransaction in a bounded
 * list, which TrySetUUID and WaitQueryTransaction poll between sleeps. Shared helpers validate
 * names, port ranges, tool support and temperature-level selections for subclasses, throwing plain
 * Exception objects that carry fixed message strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using LannoTia.Search.Domain;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Application.ContinuousMode;
using LannoTia.Stations.Application.Features;
using LannoTia.Stations.Application.Frames.Receive;
using LannoTia.Stations.Application.UpdateData;
using LannoTia.Stations.Application.UpdateFirmware;
using LannoTia.Stations.Domain.Assistant;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.Features;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Peripherals;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Profiles;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.TinDispenser;
using LannoTia.Stations.Domain.Thermocouple;
using static LannoTia.Stations.Domain.Ports.CStationTools;

namespace LannoTia.Stations.Application.Stations
{
    /// <summary>
    /// Each subclass must implement Init and override the members its station supports. Any member
    /// left as written here either reports a fixed default or throws the not-supported exception.
    /// State starts as Initiating, and only this class or its subclasses can change it.
    /// </summary>
    abstract class Station
    {
        #region Transactions

        /// <summary>
        /// Holds the IDs of the most recently ended transactions, oldest first. AddEndedTransaction
        /// trims the list to MAX_ENDED_TRANSACTIONS, so an ID can be pushed out by 20 later
        /// completions before anyone queries it. QueryEndedTransaction then reports false for it.
        /// </summary>
        private readonly List<uint> _endedTransactions = new List<uint>();
        private const int MAX_ENDED_TRANSACTIONS = 20;
        /// <summary>
        /// WaitQueryTransaction polls at most 250 times with a 20 ms sleep between tries, so it
        /// waits about 5 seconds (250 × 20 ms) before giving up.
        /// </summary>
        private const int MAX_RETRIES_CHECK_TRANSACTIONS = 250;
        private const int TIME_RETRY_CHECK_TRANSACTIONS = 20;

        #endregion

        #region Parametres

        /// <summary>
        /// This is the speed the constructor passes when it builds the continuous-mode queue list.
        /// </summary>
        public const CContinuousModeStatus.SpeedContinuousMode DEFAULT_STATION_CONTINUOUSMODE_SPEED = CContinuousModeStatus.SpeedContinuousMode.T_10mS;

        /// <summary>
        /// These are the upper bounds enforced by CheckStationName (16) and CheckProfileName (12),
        /// applied after the character check passes.
        /// </summary>
        protected const int MAX_LENGTH_DEVICENAME = 16;
        protected const int MAX_LENGTH_PROFILE_NAME = 12;
        #endregion

        #region States

        internal enum StationState
        {
            Unknown,
            Connected,
            Disconnected,
            Initiating,
            Boot
        }
        /// <summary>
        /// The state starts as Initiating. A constructor call with null connection data leaves it
        /// there and skips all further setup.
        /// </summary>
        public StationState State { get; protected set; } = StationState.Initiating;

        #endregion

        #region Constructor Methods

        /// <summary>
        /// Protocol_01 and Protocol_02 convert to 1 and 2, and Protocol_undefined to 0. The
        /// constructor formats the command protocol as a two-digit string from this number.
        /// </summary>
        public enum Protocol { Protocol_undefined, Protocol_01 = 0x01, Protocol_02 = 0x02 }

        /// <summary>
        /// Holds the station information filled by the constructor and ConfigureStation. The field
        /// is readonly, so the instance stays fixed while its contents change.
        /// </summary>
        protected readonly StationData _stationData = new StationData();
        /// <summary>
        /// Both arrays start empty rather than null. ConfigurePorts replaces them with arrays sized
        /// for the station model.
        /// </summary>
        protected ExternalTC[] _externalTcData = new ExternalTC[0];
        protected PortData[] _portData = new PortData[0];

        /// <summary>
        /// This field is not assigned in this class, but WaitDataInitialized reads it, so a
        /// subclass must set it before that call.
        /// </summary>
        protected DataUpdater _updateData;
        /// <summary>
        /// RETRIES_CHECK_UUID_INITIALIZED is the attempt budget of TrySetUUID, which sleeps 100 ms
        /// between checks, about 2 seconds in total.
        /// </summary>
        protected const int RETRIES_CHECK_UUID_INITIALIZED = 20;
        protected const int TIME_CHECK_DATA_INITIALIZED = 500;
        /// <summary>
        /// WaitDataInitialized polls up to 120 times with 50 ms sleeps, which is about 6 seconds
        /// before it returns regardless of the outcome.
        /// </summary>
        private const int MAX_RETRIES_CHECK_DATA_INITIALIZED = 120;
        private const int TIME_RETRY_CHECK_DATA_INITIALIZED = 50;

        protected byte _stationNumDevice;
        protected Protocol _frameProtocol;
        protected Protocol _commandProtocol;
        protected StationCom _station_Com;
        protected ContinuousModeQueues _continuousModeQueueList;
        protected ReceiveFrame _receiveFrame;
        protected CUpdateFirmware01 _updateFirmware01;
        protected CUpdateFirmware02 _updateFirmware02;

        /// <summary>
        /// The backing delegates are protected so subclasses can raise the events. The event
        /// accessors below only add handlers to them and remove handlers from them.
        /// </summary>
        protected StationDisconnectedEventHandler StationDisconnectedEvent;
        protected UpdateMicroFirmwareFinishedEventHandler UpdateMicroFirmwareFinishedEvent;

        /// <summary>
        /// Evento para notificar la desconexión de la estación
        /// </summary>
        internal event StationDisconnectedEventHandler StationDisconnected
        {
            add { StationDisconnectedEvent += value; }
            remove { StationDisconnectedEvent -= value; }
        }
        /// <summary>
        /// Evento de fin actualización microcontroladores
        /// </summary>
        internal event UpdateMicroFirmwareFinishedEventHandler UpdateMicroFirmwareFinished
        {
            add { UpdateMicroFirmwareFinishedEvent += value; }
            remove { UpdateMicroFirmwareFinishedEvent -= value; }
        }

        /// <summary>
        /// Both handler types receive the UUID string of the station the event is about.
        /// </summary>
        internal delegate void StationDisconnectedEventHandler(string stationUUID);
        internal delegate void UpdateMicroFirmwareFinishedEventHandler(string stationUUID);



        #endregion

        #region Initialization of station

        /// <summary>
        /// Order matters here: the protocol string is written before ConfigureStation because the
        /// feature lookup reads it, and ConfigureStation sets the model that ConfigurePorts reads.
        /// Example: CommandProtocol Protocol_02 converts to 2 and is formatted as "02". A null
        /// connectionData returns at once, leaving empty port and thermocouple arrays, a null
        /// communication channel and no continuous-mode queue list.
        /// </summary>
        public Station(ConnectionConfiguration connectionData, StationCom station_Com)
        {
            if (connectionData == null)
            { return; }

            _stationNumDevice = connectionData.StationNumDevice;
            _commandProtocol = connectionData.CommandProtocol;
            _frameProtocol = connectionData.FrameProtocol;
            _station_Com = station_Com;
            _continuousModeQueueList = new ContinuousModeQueues(DEFAULT_STATION_CONTINUOUSMODE_SPEED);

            _stationData.Info.Version_Software = connectionData.SoftwareVersion;
            _stationData.Info.Version_Hardware = connectionData.HardwareVersion;
            _stationData.Info.Protocol = Convert.ToInt32(connectionData.CommandProtocol).ToString("00");

            ConfigureStation(connectionData.StationModel);
            ConfigurePorts(_stationData.Info.Model);
        }

        /// <summary>
        /// Subclasses put their startup sequence here; the base constructor does not call it.
        /// </summary>
        public abstract void Init();

        /// <summary>
        /// Método para liberar los recursos utilizados por la estación 
        /// </summary>
        public virtual void Dispose()
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        /// <summary>
        /// Splits the model string through ModelParser into model, type and version. It then builds
        /// a fresh CFeatures and passes it by reference to FeaturesInitializer.SetModel, together
        /// with the stored protocol, so the initializer may fill that instance or replace it.
        /// </summary>
        protected void ConfigureStation(string stationModel)
        {
            var modelParser = new ModelParser(stationModel);
            _stationData.Info.Model = modelParser.Model;
            _stationData.Info.ModelType = modelParser.ModelType;
            _stationData.Info.ModelVersion = modelParser.ModelVersion;

            _stationData.Info.Features = new CFeatures();
            FeaturesInitializer.SetModel(ref _stationData.Info.Features, _stationData.Info.Model, _stationData.Info.ModelType, _stationData.Info.ModelVersion, _stationData.Info.Protocol);
        }

        /// <summary>
        /// Gives every port the same tool list, in the order PortsToolsInitializer reports it;
        /// GetToolIndex relies on that shared order and reads only port 0. Each PortData is created
        /// with room for tools.Length tool settings, with the constant 3 as its second argument.
        /// Example: a model with 2 ports and 3 tools yields two PortData objects whose
        /// ToolSettings[0..2] hold the same three tools in the same order.
        /// </summary>
        protected void ConfigurePorts(string model)
        {
            var portsToolsInitializer = new PortsToolsInitializer(model);

            var tools = portsToolsInitializer.SupportedTools;

            _portData = new PortData[portsToolsInitializer.Ports];
            for (int port = 0; port < _portData.Length; port++)
            {
                // Each port gets its own PortData instance, so a change to one port's tool
                // settings does not affect another port.
                _portData[port] = new PortData(tools.Length, 3);
                for (int tool = 0; tool < tools.Length; tool++)
                { _portData[port].ToolSettings[tool].Tool = tools[tool]; }
            }

            // Creates one ExternalTC object per external thermocouple channel the model reports. A
            // model with zero channels leaves an empty array.
            _externalTcData = new ExternalTC[portsToolsInitializer.ExtTc];
            for (int tc = 0; tc < _externalTcData.Length; tc++)
            {
                _externalTcData[tc] = new ExternalTC();
            }
        }

        /// <summary>
        /// Sends a high-priority transaction through the subclass SetTransaction and polls for its
        /// completion. If it ends and the stored UUID fails IsValidUUID, the station is switched to
        /// CONTROL, given a new UUID and set back to MONITOR, in that order. If the transaction
        /// never ends within the attempt budget, nothing is written. The result comes from the UUID
        /// property, not from the field checked inside the loop.
        /// </summary>
        protected bool TrySetUUID()
        {
            uint transaction = SetTransaction(StationFrame.Priority.Hight);
            int attempts = RETRIES_CHECK_UUID_INITIALIZED;
            while (attempts > 0)
            {
                // Membership in the ended-transaction list is the only completion signal checked
                // here; the content of any reply is not examined.
                if (QueryEndedTransaction(transaction))
                {
                    if (!IsValidUUID(_stationData.Info.UUID))
                    {
                        // SetNewStationUUID is bracketed by the two mode changes. If it throws,
                        // the call that switches back to MONITOR does not run.
                        SetControlMode(ControlModeConnection.CONTROL);
                        SetNewStationUUID();
                        SetControlMode(ControlModeConnection.MONITOR);
                    }

                    break;
                }

                attempts--;
                // Sleeps between checks; with 20 attempts the whole wait is about 2 seconds.
                Thread.Sleep(100);
            }

            return IsValidUUID(UUID);
        }

        /// <summary>
        /// A UUID counts as valid only if it is non-empty and has more than three distinct
        /// characters. Example: "0000-0000" has two distinct characters, '0' and '-', so it fails;
        /// "A1B2" has four and passes.
        /// </summary>
        private bool IsValidUUID(string uuid)
        {
            if (string.IsNullOrEmpty(uuid))
            { return false; }

            // Distinct counts unique characters regardless of their position or how often they
            // repeat.
            return uuid.Distinct().Count() > 3;
        }

        /// <summary>
        /// Polls _updateData.IsDataInitialized and returns when it becomes true or when the attempt
        /// budget runs out. It reports neither outcome, so a caller that needs to know must read
        /// IsDataInitialized again.
        /// </summary>
        protected void WaitDataInitialized()
        {
            int attempts = MAX_RETRIES_CHECK_DATA_INITIALIZED;
            while (attempts > 0)
            {

                if (_updateData.IsDataInitialized)
                { break; }

                attempts--;
                Thread.Sleep(TIME_RETRY_CHECK_DATA_INITIALIZED);
            }
        }
        #endregion

        #region Dispenser and Cleaner

        #region Boot

        /// <summary>
        /// This class has no bootloader handling; calling this without an override throws.
        /// </summary>
        public virtual void EndBootloader()
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Set ports on/off

        /// <summary>
        /// The port and tool members below share one pattern: getters report an off or zero-like
        /// value, and setters throw the not-supported exception until a subclass overrides them.
        /// </summary>
        public virtual OnOff GetEnabledPort(Port port)
        { return OnOff._OFF; }

        public virtual void SetEnabledPort(Port port, OnOff enabled)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Working mode

        /// <summary>
        /// The default is NO_TOOL, so without an override every port reports that no tool is
        /// present.
        /// </summary>
        public virtual GenericStationTools GetPortToolID(Port port)
        { return GenericStationTools.NO_TOOL; }

        #endregion

        #region Temperature internal

        /// <summary>
        /// Temperature getters in this class build a new CTemperature from 0 on every call instead
        /// of returning a shared instance.
        /// </summary>
        public virtual CTemperature GetPortToolSelectedTemp(Port port)
        { return new CTemperature(0); }
        public virtual void SetPortToolSelectedTemp(Port port, CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        /// <summary>
        /// This is a separate entry point from SetPortToolSelectedTemp for the volatile setting;
        /// both throw in this class.
        /// </summary>
        public virtual void SetPortToolSelectedTempVolatile(Port port, CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Flow

        public virtual int GetPortToolSelectedFlow(Port port)
        { return 0; }
        public virtual void SetPortToolSelectedFlow(Port port, int flow)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Temperature external (TC tool)

        /// <summary>
        /// Without an override, every external thermocouple index reports as disconnected, whether
        /// or not it is in range.
        /// </summary>
        public virtual bool GetExternalTcIsconnected(int iTc)
        { return false; }

        public virtual CTemperature GetPortToolSelectedExternalTemp(Port port)
        { return new CTemperature(0); }

        public virtual void SetPortToolSelectedExternalTemp(Port port, CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Power

        public virtual int GetPortSelectedPower(Port port)
        { return 0; }

        public virtual void SetPortSelectedPower(Port port, int value)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Temperature external tc

        public virtual CTemperature GetExternalTCSelectedTemp(byte TCchannel)
        { return new CTemperature(0); }

        public virtual void SetExternalTCSelectedTemp(byte TCchannel, CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Get port actual data

        public virtual CTemperature GetPortToolActualTemp(Port port)
        { return new CTemperature(0); }

        public virtual int GetPortActualPower(Port port)
        { return 0; }

        public virtual int GetPortActualFlow(Port port)
        { return 0; }

        #endregion

        #region Rpm

        public virtual int GetPortSpeed_RPM(Port Port)
        { return 0; }
        #endregion

        #region Pump and vacuum

        /// <summary>
        /// The pump and suction defaults are zero intakes, activation off and zero delays; every
        /// setter in this group throws.
        /// </summary>
        public virtual int GetPortStandIntakes(Port Port)
        { return 0; }
        public virtual void SetPortStandIntakes(Port Port, int intakes)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual OnOff GetPortIntakeActivation(Port Port, ToolStatus_FE intake)
        { return OnOff._OFF; }

        public virtual void SetPortWorkIntakeActivation(Port Port, OnOff activated)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual int GetPortSuctionDelay(Port Port, ToolStatus_FE intake)
        { return 0; }
        public virtual void SetPortSuctionDelay(Port Port, ToolStatus_FE intake, int delay)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual int GetPortTimeToStopSuction(Port Port, ToolStatus_FE intake)
        { return 0; }

        #endregion

        #region Work mode tin dispenser

        /// <summary>
        /// The dispenser and cleaner modes default to CONTINUOUS rather than an off-like value.
        /// </summary>
        public virtual DispenserMode GetPortDispenserMode(Port port)
        { return DispenserMode.CONTINUOUS; }

        public virtual void SetPortDispenserMode(Port port, DispenserMode mode, byte nbrProgram)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Work mode cleaner
        public virtual CleanerMode GetPortCleanerMode(Port port)
        { return CleanerMode.CONTINUOUS; }

        public virtual void SetPortCleanerMode(Port port, CleanerMode mode)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion

        #region Feeding

        /// <summary>
        /// The CSpeed and CLength defaults come from their parameterless constructors.
        /// </summary>
        public virtual CSpeed GetPortSpeed(Port port)
        { return new CSpeed(); }
        public virtual void SetPortSpeed(Port port, CSpeed speed)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual CLength GetPortLength(Port port)
        { return new CLength(); }
        public virtual void SetPortLength(Port port, CLength length)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }


        public virtual OnOff GetPortMotorsState(Port port)
        { return OnOff._OFF; }

        public virtual void SetPortMotorsState(Port port, OnOff onOff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }


        public virtual OnOff GetPortDoorsState(Port port)
        { return OnOff._OFF; }

        public virtual OnOff GetPortFeedingState(Port port)
        { return OnOff._OFF; }

        /// <summary>
        /// The feeding defaults are off, 0 percent, an empty length and program step 0.
        /// </summary>
        public virtual ushort GetPortFeedingPercent(Port port)
        { return 0; }

        public virtual CLength GetPortFeedingLength(Port port)
        { return new CLength(); }

        public virtual byte GetPortCurrentProgramStep(Port port)
        { return 0; }

        #endregion

        #region Warning thresholds external tc

        /// <summary>
        /// Returns OK for any channel number, without checking whether the channel exists.
        /// </summary>
        public virtual TC_Warning GetExternalTCWarning(byte TCchannel)
        { return TC_Warning.OK; }

        #endregion

        #region Pedal

        /// <summary>
        /// The pedal defaults are NONE for the action and Pressed for the mode.
        /// </summary>
        public virtual CPeripheralData.PedalAction GetPortActivationPedal(Port Port)
        { return CPeripheralData.PedalAction.NONE; }

        public virtual void SetPortActivationPedal(Port Port, CPeripheralData.PedalAction activation)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }



        public virtual CPeripheralData.PedalMode GetPortPedalMode(Port Port)
        { return CPeripheralData.PedalMode.Pressed; }

        public virtual void SetPortPedalMode(Port Port, CPeripheralData.PedalMode mode)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Filter alert

        /// <summary>
        /// The filter status defaults to 0. SetPortResetFilter takes no value and throws in this
        /// class.
        /// </summary>
        public virtual int GetPortFilterStatus(Port Port)
        { return 0; }

        public virtual void SetPortResetFilter(Port Port)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Work mode smart heater

        /// <summary>
        /// The heater defaults are MANUAL_POWER for the work mode and BOTH for the active zones.
        /// </summary>
        public virtual PortWorkMode_PH GetPortWorkMode(Port port)
        { return PortWorkMode_PH.MANUAL_POWER; }

        public virtual void SetPortWorkMode(Port port, PortWorkMode_PH workMode)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion

        #region Zone mode smart heater

        public virtual Zone_PH GetPortActiveZones(Port port)
        { return Zone_PH.BOTH; }

        public virtual void SetPortActiveZones(Port port, Zone_PH zone)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }



        #endregion

        #region Temperature external tc read (tool tc)

        public virtual CTemperature GetActualExternalTCTemp(byte TCchannel)
        { return new CTemperature(0); }

        #endregion

        #region Error

        /// <summary>
        /// Returns NO_ERROR by default, so without an override a port never reports a tool error.
        /// </summary>
        public virtual CToolError.ToolError GetPortError(Port port)
        { return CToolError.ToolError.NO_ERROR; }

        #endregion

        #region Mos temperature

        public virtual CTemperature GetPortMOStemp(Port port)
        { return new CTemperature(0); }

        #endregion

        #region Future mode

        /// <summary>
        /// The future-mode defaults are NoFutureMode and 0 time left, with the stand, sleep and
        /// hibernation flags all off.
        /// </summary>
        public virtual ToolFutureMode GetPortFutureMode(Port port)
        { return ToolFutureMode.NoFutureMode; }

        public virtual int GetPortTimeToFutureMode(Port port)
        { return 0; }

        public virtual OnOff GetPortStandStatus(Port port)
        { return OnOff._OFF; }

        public virtual OnOff GetPortSleepStatus(Port port)
        { return OnOff._OFF; }

        public virtual OnOff GetPortHibernationStatus(Port port)
        { return OnOff._OFF; }
        #endregion        

        #region Port status
        /// <summary>
        /// All port status flags default to off. Only the suction, heater and time-to-stop setters
        /// exist in this group, and each of them throws.
        /// </summary>
        public virtual OnOff GetPortExtractorStatus(Port port)
        { return OnOff._OFF; }

        public virtual OnOff GetPortDesolderStatus(Port port)
        { return OnOff._OFF; }

        public virtual OnOff GetPortPedalStatus(Port port)
        { return OnOff._OFF; }

        public virtual OnOff GetPortPedalConnectedStatus(Port port)
        { return OnOff._OFF; }

        public virtual OnOff GetPortInternalFanStatus(Port port)
        { return OnOff._OFF; }

        public virtual OnOff GetPortZoneAStatus(Port port)
        { return OnOff._OFF; }

        public virtual OnOff GetPortZoneBStatus(Port port)
        { return OnOff._OFF; }

        public virtual OnOff GetPortSuctionRequestedStatus(Port port)
        {
            return OnOff._OFF;
        }

        public virtual OnOff GetPortSuctionStatus(Port port)
        { return OnOff._OFF; }

        public virtual void SetPortSuctionStatus(Port port, OnOff onoff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual OnOff GetPortHeaterRequestedStatus(Port port)
        {
            return OnOff._OFF;
        }

        public virtual OnOff GetPortHeaterStatus(Port port)
        { return OnOff._OFF; }

        public virtual void SetPortHeaterStatus(Port port, OnOff onoff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }


        public virtual OnOff GetPortCoolingStatus(Port port)
        { return OnOff._OFF; }

        public virtual int GetPortTimeToStopStatus(Port port)
        { return 0; }

        public virtual int GetPortTimeToStop(Port port)
        { return 0; }

        public virtual void SetPortTimeToStop(Port port, int value)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Profile mode

        /// <summary>
        /// GetPortToolProfileMode takes a tool while SetPortProfileMode does not;
        /// SetPortToolProfileMode is the per-tool setter.
        /// </summary>
        public virtual OnOff GetPortToolProfileMode(Port port, GenericStationTools tool)
        { return OnOff._OFF; }

        public virtual void SetPortProfileMode(Port port, OnOff onoff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual void SetPortToolProfileMode(Port port, GenericStationTools tool, OnOff onoff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Default tool settigns

        /// <summary>
        /// Throws in this class. CheckToolSupported is the helper a subclass can use to reject
        /// tools the model lacks before resetting.
        /// </summary>
        public virtual void ResetPortToolSettings(Port port, GenericStationTools tool)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Tool fix temperature

        public virtual CTemperature GetPortToolFixTemp(Port port, GenericStationTools tool)
        { return new CTemperature(0); }

        public virtual void SetPortToolFixTemp(Port port, GenericStationTools tool, CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion

        #region Temperature levels

        /// <summary>
        /// The defaults are NO_LEVELS for the selected level and OFF for the levels switch.
        /// </summary>
        public virtual ToolTemperatureLevels GetPortToolSelectedTempLevel(Port port, GenericStationTools tool)
        { return ToolTemperatureLevels.NO_LEVELS; }

        public virtual OnOff GetPortToolSelectedTempLevelsEnabled(Port port, GenericStationTools tool)
        { return OnOff._OFF; }

        public virtual void SetPortToolSelectedTempLevels(Port port, GenericStationTools tool, ToolTemperatureLevels level)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual void SetPortToolSelectedTempLevelsEnabled(Port port, GenericStationTools tool, OnOff _onoff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #region Tool internal temperature level
        public virtual CTemperature GetPortToolTempLevel(Port port, GenericStationTools tool, ToolTemperatureLevels level)
        { return new CTemperature(0); }

        public virtual OnOff GetPortToolTempLevelEnabled(Port port, GenericStationTools tool, ToolTemperatureLevels level)
        { return OnOff._OFF; }

        public virtual void SetPortToolTempLevel(Port port, GenericStationTools tool, ToolTemperatureLevels level, CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual void SetPortToolTempLevelEnabled(Port port, GenericStationTools tool, ToolTemperatureLevels level, OnOff onoff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        /// <summary>
        /// Two overloads set all three levels in one call; the longer one also carries a flow and
        /// an external temperature for each level. Both throw in this class.
        /// </summary>
        public virtual void SetPortToolLevels(Port port, GenericStationTools tool, OnOff LevelsOnOff, ToolTemperatureLevels LevelSelected, OnOff Level1OnOff, CTemperature Level1Temp, OnOff Level2OnOff, CTemperature Level2Temp, OnOff Level3OnOff, CTemperature Level3Temp)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual void SetPortToolLevels(Port port, GenericStationTools tool, OnOff LevelsOnOff, ToolTemperatureLevels LevelSelected, OnOff Level1OnOff, CTemperature Level1Temp, int flowLevel1, CTemperature tempExternalLevel1, OnOff Level2OnOff, CTemperature Level2Temp, int flowLevel2, CTemperature tempExternalLevel2, OnOff Level3OnOff, CTemperature Level3Temp, int flowLevel3, CTemperature tempExternalLevel3)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Flow levels

        /// <summary>
        /// The flow for each temperature level defaults to 0, whatever level is asked for.
        /// </summary>
        public virtual int GetPortToolFlowLevel(Port port, GenericStationTools tool, ToolTemperatureLevels level)
        { return 0; }

        public virtual void SetPortToolFlowLevel(Port port, GenericStationTools tool, ToolTemperatureLevels level, int flow)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
 
        #endregion

        #region Suction level

        /// <summary>
        /// HIGH is the default suction level.
        /// </summary>
        public virtual SuctionLevel GetPortSuctionLevel(Port Port)
        { return SuctionLevel.HIGH; }
        public virtual void SetPortSuctionLevel(Port Port, SuctionLevel level)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Temperature levels in external tc (tool tc)

        public virtual CTemperature GetPortToolExternalTempLevel(Port port, GenericStationTools tool, ToolTemperatureLevels level)
        { return new CTemperature(0); }

        public virtual void SetPortToolExternalTempLevel(Port port, GenericStationTools tool, ToolTemperatureLevels level, CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #endregion

        #region Tool external tc mode
        /// <summary>
        /// Both external thermocouple mode getters default to REGULATION. This one is keyed by
        /// index and tool, while the one below is keyed by channel byte.
        /// </summary>
        public virtual ToolExternalTCMode GetPortToolExternalTCMode(int iTc, GenericStationTools tool)
        { return ToolExternalTCMode.REGULATION; }
        public virtual void SetPortToolExternalTCMode(int iTc, GenericStationTools tool, ToolExternalTCMode mode)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion

        #region Tool external tc mode (external tc tool)
        public virtual ToolExternalTCMode GetExternalTCMode(byte TCchannel)
        { return ToolExternalTCMode.REGULATION; }

        public virtual void SetExternalTCMode(ToolExternalTCMode mode, byte TCchannel)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion

        #region Temp to stand

        public virtual int GetPortToolTimeToStop(Port port, GenericStationTools tool)
        { return 0; }

        public virtual void SetPortToolTimeToStop(Port port, GenericStationTools tool, int value)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Tool offset
        public virtual CTemperature GetPortToolOffsetThermocouple(Port port, GenericStationTools tool)
        { return new CTemperature(0); }

        public virtual void SetPortToolOffsetThermocouple(Port port, GenericStationTools tool, CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion

        #region Tool sleep

        /// <summary>
        /// The sleep defaults are NO_SLEEP, off and a zero temperature.
        /// </summary>
        public virtual ToolTimeSleep GetPortToolSleepDelay(Port port, GenericStationTools tool)
        { return ToolTimeSleep.NO_SLEEP; }

        public virtual OnOff GetPortToolSleepDelayEnabled(Port port, GenericStationTools tool)
        { return OnOff._OFF; }

        public virtual void SetPortToolSleepDelay(Port port, GenericStationTools tool, ToolTimeSleep delay)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual void SetPortToolSleepDelayEnabled(Port port, GenericStationTools tool, OnOff _onoff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual CTemperature GetPortToolSleepTemp(Port port, GenericStationTools tool)
        { return new CTemperature(0); }

        public virtual void SetPortToolSleepTemp(Port port, GenericStationTools tool, CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Tool hibernation

        /// <summary>
        /// The hibernation defaults are NO_HIBERNATION and off.
        /// </summary>
        public virtual ToolTimeHibernation GetPortToolHibernationDelay(Port port, GenericStationTools tool)
        { return ToolTimeHibernation.NO_HIBERNATION; }

        public virtual OnOff GetPortToolHibernationDelayEnabled(Port port, GenericStationTools tool)
        { return OnOff._OFF; }

        public virtual void SetPortToolHibernationDelay(Port port, GenericStationTools tool, ToolTimeHibernation delay)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual void SetPortToolHibernationDelayEnabled(Port port, GenericStationTools tool, OnOff onoff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion

        #region Tool adjust

        public virtual CTemperature GetPortToolAdjustTemp(Port port, GenericStationTools tool)
        { return new CTemperature(0); }

        public virtual void SetPortToolAdjustTemp(Port port, GenericStationTools tool, CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Start mode
        /// <summary>
        /// The default start mode is a new CToolStartMode built with its parameterless constructor.
        /// </summary>
        public virtual CToolStartMode GetPortToolStartMode(Port port, GenericStationTools tool)
        { return new CToolStartMode(); }

        public virtual void SetPortToolStartMode(Port port, GenericStationTools tool, CToolStartMode value)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion

        #endregion

        #region Station functions

        #region Control mode

        /// <summary>
        /// MONITOR is the default control mode. TrySetUUID calls SetControlMode, so a subclass that
        /// uses TrySetUUID must override it.
        /// </summary>
        public virtual ControlModeConnection GetControlMode()
        { return ControlModeConnection.MONITOR; }
        public virtual void SetControlMode(ControlModeConnection mode)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Remote mode

        public virtual OnOff GetRemoteMode()
        { return OnOff._OFF; }
        public virtual void SetRemoteMode(OnOff _OnOff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Temperature continuous mode

        /// <summary>
        /// Continuous-mode members throw in this class, except GetContinuousMode, which returns a
        /// new status object. The return after each throw never runs; C# needs it because the throw
        /// helper is a void method.
        /// </summary>
        public virtual uint StartContinuousMode(CContinuousModeStatus continuousModeStatus)
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return 0;
        }

        public virtual void StopContinuousMode(uint traceID)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual CContinuousModeStatus GetContinuousMode()
        { return new CContinuousModeStatus(); }

        public virtual int GetContinuousModeDataCount(uint traceID)
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return 0;
        }

        public virtual ContinuousModeData GetContinuousModeNextData(uint traceID)
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return new ContinuousModeData();
        }

        #endregion

        #region Default stations parameters
        public virtual void SetDefaultStationParams()
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Information

        /// <summary>
        /// This method is not virtual: it reads StationType straight from the station information,
        /// whatever a subclass stored there.
        /// </summary>
        public eStationType GetStationType()
        { return _stationData.Info.StationType; }

        /// <summary>
        /// The information getters throw in this class. The model, protocol and version values the
        /// constructor stored in _stationData are reached only through subclass overrides.
        /// </summary>
        public virtual string GetStationProtocol()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return "";
        }

        public virtual string GetStationModel()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return "";
        }

        public virtual string GetStationModelType()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return "";
        }

        public virtual int GetStationModelVersion()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return 0;
        }

        public virtual string GetStationHWversion()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return "";
        }

        public virtual string GetStationSWversion()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return "";
        }
        #endregion

        #region Error

        /// <summary>
        /// The station error defaults to NO_ERROR, and ResetStationError throws.
        /// </summary>
        public virtual StationError GetStationError()
        { return StationError.NO_ERROR; }
        public virtual void ResetStationError()
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Temperatures internal

        /// <summary>
        /// All three internal temperature getters default to a zero CTemperature.
        /// </summary>
        public virtual CTemperature GetStationTransformerTemp()
        { return new CTemperature(0); }

        public virtual CTemperature GetStationTransformerErrorTemp()
        { return new CTemperature(0); }

        public virtual CTemperature GetStationMOSerrorTemp()
        { return new CTemperature(0); }

        #endregion

        #region Log
        /// <summary>
        /// Both log getters throw rather than return an empty log.
        /// </summary>
        public virtual string GetStationLog()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return "";
        }

        public virtual string GetStationErrorLog()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return "";
        }
        #endregion

        #region Ports & tools & tc

        /// <summary>
        /// Returns an empty tool array by default, even though ConfigurePorts has already stored
        /// the model's tools in _portData.
        /// </summary>
        public virtual GenericStationTools[] GetStationTools()
        { return new GenericStationTools[0]; }

        /// <summary>
        /// NumPorts and NumExtTc throw in this class even though _portData and _externalTcData
        /// already hold their sizes. CheckPortRange takes the port count as an argument instead of
        /// reading these properties.
        /// </summary>
        public virtual int NumPorts
        {
            get
            {
                ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }

        public virtual int NumExtTc
        {
            get
            {
                ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }
        #endregion

        #region NameUUID

        /// <summary>
        /// The name getter returns an empty string, but the UUID property throws. TrySetUUID
        /// returns through UUID, so a subclass that uses it must override UUID.
        /// </summary>
        public virtual string GetStationName()
        { return ""; }

        public virtual void SetStationName(string stationName)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual string UUID
        {
            get
            {
                ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
                return "";
            }
        }

        /// <summary>
        /// TrySetUUID calls this while the station is in CONTROL mode.
        /// </summary>
        public virtual void SetNewStationUUID()
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }


        #endregion

        #region Station PIN

        /// <summary>
        /// The PIN defaults are an empty string and OFF.
        /// </summary>
        public virtual string GetStationPIN()
        { return ""; }

        public virtual void SetStationPIN(string newPIN)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual OnOff GetStationPINEnabled()
        { return OnOff._OFF; }

        public virtual void SetStationPINEnabled(OnOff onoff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Limits

        /// <summary>
        /// The limit getters default to zero values. SetStationMaxMinFlow sets both flow bounds in
        /// one call.
        /// </summary>
        public virtual CTemperature GetStationMaxTemp()
        { return new CTemperature(0); }

        public virtual void SetStationMaxTemp(CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual CTemperature GetStationMinTemp()
        { return new CTemperature(0); }

        public virtual void SetStationMinTemp(CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual int GetStationMaxFlow()
        { return 0; }

        public virtual void SetStationMaxFlow(int flow)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual int GetStationMinFlow()
        { return 0; }

        public virtual void SetStationMinFlow(int flow)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }


        public virtual void SetStationMaxMinFlow(int flowMax, int flowMin)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual CTemperature GetStationMaxExtTemp()
        { return new CTemperature(0); }

        public virtual void SetStationMaxExtTemp(CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual CTemperature GetStationMinExtTemp()
        { return new CTemperature(0); }

        public virtual void SetStationMinExtTemp(CTemperature temperature)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Units

        /// <summary>
        /// The units default to Celsius and Millimeters.
        /// </summary>
        public virtual CTemperature.TemperatureUnit GetStationTempUnits()
        { return CTemperature.TemperatureUnit.Celsius; }

        public virtual void SetStationTempUnits(CTemperature.TemperatureUnit units)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual CLength.LengthUnit GetStationLengthUnits()
        { return CLength.LengthUnit.Millimeters; }
        public virtual void SetStationLengthUnits(CLength.LengthUnit units)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region N2
        public virtual OnOff GetStationN2Mode()
        { return OnOff._OFF; }

        public virtual void SetStationN2Mode(OnOff mode)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion

        #region HelpText
        public virtual OnOff GetStationHelpText()
        { return OnOff._OFF; }

        public virtual void SetStationHelpText(OnOff help)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion

        #region Power limit
        /// <summary>
        /// The maximum and minimum power both default to 0.
        /// </summary>
        public virtual int GetStationMaxPower()
        { return 0; }
        public virtual void SetStationMaxPower(int powerLimit)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual int GetStationMinPower()
        { return 0; }
        public virtual void SetStationMinPower(int power)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Beep

        public virtual OnOff GetStationBeep()
        { return OnOff._OFF; }

        public virtual void SetStationBeep(OnOff beep)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Ports enabled

        public virtual OnOff GetContinuousSuction()
        { return OnOff._OFF; }

        public virtual void SetContinuousSuction(OnOff suction)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion      

        #region clear Port config

        public virtual void SetPortWorkIntakes(int intakes)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion

        #region Smart heater type of ground

        /// <summary>
        /// SoftGround is the default ground type.
        /// </summary>
        public virtual TypeOfGround GetStationTypeOfGround()
        { return TypeOfGround.SoftGround; }

        public virtual void SetStationTypeOfGround(TypeOfGround ground)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Tin Dispenser program/s

        /// <summary>
        /// Obtiene el programa seleccionado en la estacion
        /// </summary>
        public virtual byte GetStationSelectedProgram()
        { return 0; }

        /// <summary>
        /// Obtiene los parámetros del programa seleccionado  
        /// </summary>
        public virtual CProgramDispenserData GetStationProgram(byte nbrProgram)
        { return new CProgramDispenserData(); }

        /// <summary>
        /// Añade o actualiza un programa en la estacion
        /// </summary>
        public virtual void SetStationProgram(byte nbrProgram, CProgramDispenserData program)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        /// <summary>
        /// Borra el programa pasado por parámetro y mapea la lista con la posición del último programa.
        /// </summary>
        public virtual void DeleteStationProgram(byte nbrProgram)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        /// <summary>
        /// Returns an empty concatenated program list by default.
        /// </summary>
        public virtual byte[] GetStationConcatenateProgramList()
        { return new byte[0]; }
        public virtual void SetStationConcatenateProgramList(byte[] programs)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion

        #region Calibration tools

        public virtual void SetCalibrationMode(OnOff onOff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Counter cycles

        /// <summary>
        /// The counters come in two sets: the values here and the Partial set below, which is
        /// paired with ResetStationCountersPartial. All default to 0. Tin length is a long while
        /// the rest are int.
        /// </summary>
        public virtual int GetPortToolPluggedMinutes(Port port)
        { return 0; }

        public virtual long GetPortToolTinLength(Port port)
        { return 0; }

        public virtual int GetPortToolWorkMinutes(Port port)
        { return 0; }

        public virtual int GetPortToolWorkPowerMinutes(Port port)
        { return 0; }

        public virtual int GetPortToolWorkTemperatureMinutes(Port port)
        { return 0; }

        public virtual int GetPortToolWorkProfileMinutes(Port port)
        { return 0; }

        public virtual int GetPortToolSleepMinutes(Port port)
        { return 0; }

        public virtual int GetPortToolHibernationMinutes(Port port)
        { return 0; }

        public virtual int GetPortToolIdleMinutes(Port port)
        { return 0; }

        public virtual int GetPortToolWorkIntakeMinutes(Port port)
        { return 0; }

        public virtual int GetPortToolStandIntakeMinutes(Port port)
        { return 0; }

        public virtual int GetPortToolCleaningContinuousModeMinutes(Port port)
        { return 0; }

        public virtual int GetPortToolCleaningDetectionModeMinutes(Port port)
        { return 0; }

        public virtual int GetPortDoorOpenCycles(Port port)
        { return 0; }

        public virtual int GetPortToolWorkPowerCycles(Port port)
        { return 0; }

        public virtual int GetPortToolWorkTemperatureCycles(Port port)
        { return 0; }

        public virtual int GetPortToolWorkProfileCycles(Port port)
        { return 0; }

        public virtual int GetPortToolSleepCycles(Port port)
        { return 0; }

        public virtual int GetPortToolDesolderCycles(Port port)
        { return 0; }

        public virtual int GetPortToolWorkCycles(Port port)
        { return 0; }

        public virtual int GetPortToolSuctionCycles(Port port)
        { return 0; }

        /// <summary>
        /// This reset is internal and takes no port, unlike ResetStationCountersPartial, which is
        /// public and takes one.
        /// </summary>
        internal virtual void ResetPortToolMinutesGlobalPorts()
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual int GetPortToolPluggedMinutesPartial(Port port)
        { return 0; }

        public virtual long GetPortToolTinLengthPartial(Port port)
        { return 0; }

        public virtual int GetPortToolWorkMinutesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolWorkPowerMinutesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolWorkTemperatureMinutesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolWorkProfileMinutesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolSleepMinutesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolHibernationMinutesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolIdleMinutesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolWorkIntakeMinutesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolStandIntakeMinutesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolCleaningContinuousModeMinutesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolCleaningDetectionModeMinutesPartial(Port port)
        { return 0; }

        public virtual int GetPortDoorOpenCyclesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolWorkPowerCyclesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolWorkTemperatureCyclesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolWorkProfileCyclesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolSleepCyclesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolDesolderCyclesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolWorkCyclesPartial(Port port)
        { return 0; }

        public virtual int GetPortToolSuctionCyclesPartial(Port port)
        { return 0; }

        public virtual void ResetStationCountersPartial(Port port)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        #endregion

        #region QST

        /// <summary>
        /// The QST members are internal, so only code in the same assembly can call them.
        /// </summary>
        internal virtual OnOff GetQSTActivate()
        { return OnOff._OFF; }

        internal virtual OnOff GetQSTStatus()
        { return OnOff._OFF; }

        internal virtual void SetQSTStatus(OnOff onOff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Assistant

        /// <summary>
        /// The assistant defaults are off and zero thresholds. The reference list starts empty, and
        /// the result is a new SolderingResult.
        /// </summary>
        public virtual OnOff GetAssistantStatus(Port port)
        {
            return OnOff._OFF;
        }

        public virtual void SetAssistantStatus(Port port, OnOff onOff)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual int GetAssistantWarningThreshold(Port port)
        { return 0; }

        public virtual void SetAssistantWarningThreshold(Port port, int threshold)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual int GetAssistantErrorThreshold(Port port)
        { return 0; }

        public virtual void SetAssistantErrorThreshold(Port port, int threshold)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual List<ReferenceSolderingData> GetReferenceSolderingList()
        {
            return new List<ReferenceSolderingData>();
        }

        public virtual string GetSelectedReferenceSoldering(Port port)
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return "";
        }

        public virtual void SetSelectedReferenceSoldering(Port port, string name)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        /// <summary>
        /// Returns a bool, yet in this class it throws before reaching the return.
        /// </summary>
        public virtual bool SetReferenceSoldering(ReferenceSolderingData data)
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return false;
        }

        public virtual void DeleteReferenceSoldering(string name)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual SolderingResult GetSolderingResult(Port port)
        {
            return new SolderingResult();
        }
        #endregion

        #region Profile
        /// <summary>
        /// GetProfileList returns an empty list, while the other profile members throw.
        /// SyncFinishedProfiles is the bool query paired with SyncProfiles.
        /// </summary>
        public virtual List<CProfileData> GetProfileList()
        {
            return new List<CProfileData>();
        }

        public virtual string GetSelectedProfile(Port port)
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return "";
        }

        public virtual void SetSelectedProfile(string fileName, Port port)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual bool SetProfile(CProfileData profile)
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return false;
        }

        public virtual void DeleteProfile(string profileName)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual void SyncProfiles()
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual bool SyncFinishedProfiles()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return false;
        }

        #endregion
        #endregion

        #region MILEVIA Connect App specific commands

        /// <summary>
        /// The ethernet and robot configuration members are internal, while GetRobotStatus is
        /// public. All of them throw in this class.
        /// </summary>
        internal virtual CEthernet GetEthernetConfiguration()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return new CEthernet();
        }

        internal virtual void SetEthernetConfiguration(CEthernet ethernetData)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        internal virtual CRobotData GetRobotConfiguration()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return new CRobotData();
        }

        internal virtual void SetRobotConfiguration(CRobotData robotData)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual OnOff GetRobotStatus()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return OnOff._OFF;
        }

        #endregion

        #region Peripherals

        /// <summary>
        /// Throws instead of returning an empty list, unlike GetProfileList.
        /// </summary>
        public virtual List<CPeripheralData> GetPeripheralList()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return new List<CPeripheralData>();
        }

        public virtual void SetPeripheralConfiguration(int peripheralID, CPeripheralData peripheralData)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        #endregion

        #region Features

        /// <summary>
        /// Throws even though ConfigureStation has already built _stationData.Info.Features.
        /// </summary>
        public virtual CFeatures GetStationFeatures()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return new CFeatures();
        }

        #endregion

        #region Features details

        /// <summary>
        /// The feature detail queries all throw in this class. Features_FirmwareUpdate throws on
        /// both get and set.
        /// </summary>
        public virtual CTemperature Features_MaxTemp()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return new CTemperature(0);
        }

        public virtual CTemperature Features_MinTemp()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return new CTemperature(0);
        }

        public virtual int Features_MaxPowerLimit()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return 0;
        }

        public virtual bool Features_TempLevelsWithStatus()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return false;
        }

        public virtual bool Features_FirmwareUpdate
        {
            get
            {
                ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
                return false;
            }
            set
            {
                ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion

        #region Common checks and throws

        /// <summary>
        /// Runs the character check first, then the 16-character bound. Example: "Line-3 Station"
        /// has 14 characters, all allowed, so it passes; a 17-character name of allowed characters
        /// fails on length.
        /// </summary>
        protected void CheckStationName(string name)
        {
            CheckValidName(name);

            if (name.Length > MAX_LENGTH_DEVICENAME)
                ThrowExceptionInvalidName();
        }

        /// <summary>
        /// Applies the same two checks as CheckStationName with a 12-character bound. Example:
        /// "LeadFree-Std" is exactly 12 characters and passes; adding one more character makes it
        /// fail.
        /// </summary>
        protected void CheckProfileName(string name)
        {
            CheckValidName(name);

            if (name.Length > MAX_LENGTH_PROFILE_NAME)
                ThrowExceptionInvalidName();
        }

        /// <summary>
        /// Checks each character against an allowed set of space, digits, letters and some
        /// punctuation. An empty name passes, while a null name fails at name.Length with a
        /// NullReferenceException.
        /// </summary>
        private void CheckValidName(string name)
        {
            string VALID_CHARS = " 0123456789QWERTYUIOPASDFGHJKLMNBVCXZ'!?$%&@-=,.;()[]";

            for (int i = 0; i < name.Length; i++)
            {
                // Each character is uppercased before the lookup, so 'a' becomes 'A' and letters
                // pass in either case. Characters outside the set, such as '_' or '#', throw.
                string character = name.Substring(i, 1).ToUpper();
                if (!VALID_CHARS.Contains(character))
                    ThrowExceptionInvalidName();
            }
        }

        /// <summary>
        /// Throws the non-existent-queue exception when the ID is not registered in the
        /// continuous-mode queue list.
        /// </summary>
        protected void CheckContinuousModeQueue(uint queueID)
        {
            if (!_continuousModeQueueList.ContainsQueue(queueID))
                ThrowExceptionNonExistentQueue();
        }
        #endregion

        #region Commands checks
        /// <summary>
        /// Appends the ID and, once there are more than 20 entries, drops the oldest, so the list
        /// never holds more than 20. A repeated ID is stored again rather than ignored.
        /// </summary>
        public void AddEndedTransaction(uint transactionID)
        {
            _endedTransactions.Add(transactionID);

            // RemoveAt(0) shifts the remaining items down, keeping the list in oldest-first order.
            if (_endedTransactions.Count > MAX_ENDED_TRANSACTIONS)
            { _endedTransactions.RemoveAt(0); }
        }

        /// <summary>
        /// The base version throws. TrySetUUID calls this, so a subclass that uses TrySetUUID must
        /// override it to return a transaction ID that later reaches AddEndedTransaction.
        /// </summary>
        public virtual uint SetTransaction(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return 0;
        }

        /// <summary>
        /// A linear search of at most 20 IDs; an ID already trimmed from the list reads as not
        /// ended.
        /// </summary>
        public bool QueryEndedTransaction(uint transactionID)
        {
            return _endedTransactions.Contains(transactionID);
        }
        /// <summary>
        /// Returns as soon as the ID appears or after 250 tries of 20 ms each. It does not say
        /// which happened, so a caller that needs certainty should call QueryEndedTransaction
        /// afterwards.
        /// </summary>
        protected void WaitQueryTransaction(uint transactionID)
        {
            int attempts = MAX_RETRIES_CHECK_TRANSACTIONS;
            while (attempts > 0)
            {
                if (QueryEndedTransaction(transactionID))
                { break; }

                attempts--;
                Thread.Sleep(TIME_RETRY_CHECK_TRANSACTIONS);
            }
        }



        #endregion

        #region Communication channel
        /// <summary>
        /// Devuelve el tipo de comunicación actual con la estación
        /// </summary>
        public string GetStationConnectionType()
        {
            // With no communication channel, the connection type is an empty string.
            if (_station_Com == null)
            { return ""; }

            return _station_Com.COMType();
        }

        #endregion

        #region Micro Firmware

        /// <summary>
        /// The micro firmware update members all throw in this class.
        /// </summary>
        public virtual void UpdateMicrosFirmware(string softwareVersion, string model, byte[] firmware)
        { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }

        public virtual bool IsUpdating()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return false;
        }

        public virtual int GetUpdaterPogress()
        {
            ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name);
            return 0;
        }
        #endregion

        #region common checks and trows        
        /// <summary>
        /// Throws the tool-not-supported exception when GetToolIndex finds no matching tool.
        /// </summary>
        protected void CheckToolSupported(GenericStationTools tool)
        {
            if (GetToolIndex(tool) == -1)
            { ThrowExceptionToolNotSupported(); }
        }

        /// <summary>
        /// Returns the tool's position in port 0's ToolSettings, which matches every port because
        /// ConfigurePorts fills them alike, or -1 when the tool is absent. It needs at least one
        /// port: with an empty _portData, indexing port 0 throws IndexOutOfRangeException.
        /// </summary>
        protected int GetToolIndex(GenericStationTools tool)
        {
            for (int i = 0; i < _portData[0].ToolSettings.Length; i++)
            {
                if (_portData[0].ToolSettings[i].Tool == tool)
                { return i; }
            }

            return -1;
        }

        /// <summary>
        /// After casting to int, valid ports are 0 through numPorts - 1. Example: numPorts 2
        /// accepts 0 and 1, while port 2 or a negative value throws.
        /// </summary>
        protected void CheckPortRange(Port port, int numPorts)
        {
            if ((int)port >= numPorts || (int)port < 0)
            { ThrowExceptionPortRange(); }
        }

        /// <summary>
        /// Throws the not-supported exception when the feature flag is false.
        /// </summary>
        protected void CheckFeature(bool feature)
        {
            if (!feature)
            { ThrowExceptionFunctionNotSupported(MethodBase.GetCurrentMethod().Name); }
        }

        /// <summary>
        /// Acts only when levels are on. The selected level counts as unusable if its UTI is 65535
        /// or its switch is off, and NO_LEVELS always counts as unusable; any other selection
        /// leaves everything unchanged. LevelsTemp and LevelsTempOnOff must have at least three
        /// entries.
        /// </summary>
        protected void CheckTempLevelsSetting(TempLevelsData levels)
        {
            bool marcadoPorTemp = false;
            bool marcadoPorOnOff = false;

            if (levels.LevelsOnOff == OnOff._ON)
            {
                switch (levels.LevelsTempSelect)
                {
                    case ToolTemperatureLevels.FIRST_LEVEL:
                        // A single | evaluates both sides, and the result is true when either
                        // condition holds.
                        marcadoPorTemp = levels.LevelsTemp[0].UTI == 65535 | levels.LevelsTempOnOff[0] == OnOff._OFF;
                        break;

                    case ToolTemperatureLevels.SECOND_LEVEL:
                        marcadoPorTemp = levels.LevelsTemp[1].UTI == 65535 | levels.LevelsTempOnOff[1] == OnOff._OFF;
                        break;

                    case ToolTemperatureLevels.THIRD_LEVEL:
                        marcadoPorTemp = levels.LevelsTemp[2].UTI == 65535 | levels.LevelsTempOnOff[2] == OnOff._OFF;
                        break;

                    case ToolTemperatureLevels.NO_LEVELS:
                        marcadoPorTemp = true;
                        break;
                }

                // The first repair step chooses the first level, from 1 to 3, whose UTI is not
                // 65535 and which is switched on. Example: selection SECOND, level 2 UTI 65535,
                // level 1 off at 2000, level 3 on at 2500. Level 1 is skipped because it is off,
                // level 2 because its UTI is 65535, and THIRD is selected.
                if (marcadoPorTemp)
                {
                    if (levels.LevelsTemp[0].UTI != 65535 & levels.LevelsTempOnOff[0] == OnOff._ON)
                    {
                        levels.LevelsTempSelect = ToolTemperatureLevels.FIRST_LEVEL;
                        marcadoPorOnOff = true;
                    }

                    else if (levels.LevelsTemp[1].UTI != 65535 & levels.LevelsTempOnOff[1] == OnOff._ON)
                    {
                        levels.LevelsTempSelect = ToolTemperatureLevels.SECOND_LEVEL;
                        marcadoPorOnOff = true;
                    }

                    else if (levels.LevelsTemp[2].UTI != 65535 & levels.LevelsTempOnOff[2] == OnOff._ON)
                    {
                        levels.LevelsTempSelect = ToolTemperatureLevels.THIRD_LEVEL;
                        marcadoPorOnOff = true;
                    }

                    // When no level is both set and on, this selects the first level whose UTI is
                    // not 65535 and switches it on.
                    if (!marcadoPorOnOff)
                    {
                        if (levels.LevelsTemp[0].UTI != 65535)
                        {
                            levels.LevelsTempSelect = ToolTemperatureLevels.FIRST_LEVEL;
                            levels.LevelsTempOnOff[0] = OnOff._ON;
                        }
                        else if (levels.LevelsTemp[1].UTI != 65535)
                        {
                            levels.LevelsTempSelect = ToolTemperatureLevels.SECOND_LEVEL;
                            levels.LevelsTempOnOff[1] = OnOff._ON;
                        }
                        else if (levels.LevelsTemp[2].UTI != 65535)
                        {
                            levels.LevelsTempSelect = ToolTemperatureLevels.THIRD_LEVEL;
                            levels.LevelsTempOnOff[2] = OnOff._ON;
                        }
                        else
                        {
                            // When all three UTIs are 65535, level 1 is selected, given UTI 3150
                            // and switched on. A levels-on setting that reaches this point
                            // therefore always ends with a usable selection.
                            levels.LevelsTempSelect = ToolTemperatureLevels.FIRST_LEVEL;
                            levels.LevelsTemp[0].UTI = 3150;
                            levels.LevelsTempOnOff[0] = OnOff._ON;
                        }
                    }
                }
            }
        }
        #endregion

        #region Exceptions

        /// <summary>
        /// These message texts are public and not readonly. Every helper below throws a plain
        /// System.Exception carrying one of them, so callers can tell the cases apart only by
        /// Message.
        /// </summary>
        public string EXCEPTION_PORT_RANGE = "Port not int range";
        public string EXCEPTION_TEMPERATURE_RANGE = "Temperature out of range";
        public string EXCEPTION_FUNCTION_NOT_SUPPORTED = "Function not supported by this station model";
        public string EXCEPTION_TOOL_NOT_SUPPORTED = "Tool not supported by this station model";
        public string EXCEPTION_POWER_RANGE = "Power out of range";
        public string EXCEPTION_PERIPHERAL_NOT_FOUND = "Peripheral ID not found";
        public string EXCEPTION_FLOW_RANGE = "Flow out of range";
        public string EXCEPTION_TIME_RANGE = "Time not in range";
        public string EXCEPTION_PROGRAM_RANGE = "Program not in range";
        public string EXCEPTION_INVALID_NAME = "Invalid name";
        public string EXCEPTION_INVALID_FORMAT = "Invalid format";
        public string EXCEPTION_NON_EXISTENT_QUEUE = "There is no queue of continuous mode";

        protected void ThrowExceptionPortRange()
        { throw new Exception(EXCEPTION_PORT_RANGE); }

        protected void ThrowExceptionTemperatureRange()
        { throw new Exception(EXCEPTION_TEMPERATURE_RANGE); }

        protected void ThrowExceptionPowerRange()
        { throw new Exception(EXCEPTION_POWER_RANGE); }

        protected void ThrowExceptionFlowRange()
        { throw new Exception(EXCEPTION_FLOW_RANGE); }

        protected void ThrowExceptionTimeRange()
        { throw new Exception(EXCEPTION_TIME_RANGE); }

        protected void ThrowExceptionProgramRange()
        { throw new Exception(EXCEPTION_PROGRAM_RANGE); }

        /// <summary>
        /// The thrown message is always the EXCEPTION_FUNCTION_NOT_SUPPORTED text, whatever method
        /// name is passed in.
        /// </summary>
        protected void ThrowExceptionFunctionNotSupported(string methodName)
        { throw new Exception(EXCEPTION_FUNCTION_NOT_SUPPORTED); }

        protected void ThrowExceptionToolNotSupported()
        { throw new Exception(EXCEPTION_TOOL_NOT_SUPPORTED); }

        protected void ThrowExceptionPeripheralNotFound()
        { throw new Exception(EXCEPTION_PERIPHERAL_NOT_FOUND); }

        protected void ThrowExceptionInvalidName()
        { throw new Exception(EXCEPTION_INVALID_NAME); }

        protected void ThrowExceptionNonExistentQueue()
        { throw new Exception(EXCEPTION_NON_EXISTENT_QUEUE); }

        #endregion
    }
}
