using System;
using System.Threading;
using System.Collections.Generic;
using DataMILEVIA;
using EvsaTix;
using EvsaTix.Station;

namespace StationsMILEVIA
{
    /// <summary>
    /// Clase base para otras clases de Estaciones
    /// </summary>
    abstract internal class Station
    {
        /// <summary>
        /// Velocidad de envio en modo continuo por defecto
        /// </summary>
        public const CContinuousModeStatus.SpeedContinuousMode DEFAULT_STATION_CONTINUOUSMODE_SPEED = CContinuousModeStatus.SpeedContinuousMode.Normal;

        #region Delegados
        /// <summary>
        /// Delegado que indica que una estacion se ha desconectado
        /// </summary>
        /// <param name="stationUUID">UUID de la estacion</param>
        internal delegate void StationDisconnectedEventHandler(string stationUUID);

        /// <summary>
        /// Delegado que indica que una estacion ha finalizado la secuencia de inicialización
        /// </summary>
        /// <param name="stationUUID">UUID de la estacion</param>
        internal delegate void InitializedEventHandler(string stationUUID);

        /// <summary>
        /// Delegado que indica que una estación ha finalizado la actualización de uno de sus microprocesadores
        /// </summary>
        /// <param name="stationUUID">UUID de la estación</param>
        internal delegate void UpdateMicroFirmwareFinishedEventHandler(string stationUUID);
        #endregion

        #region Literales de clase
        /// <summary>
        /// Longitud máxima del nombre de dispositivo
        /// </summary>
        protected const int MAX_LENGTH_DEVICENAME = 16;
        /// <summary>
        /// Longitud máxima del nombre de perfil
        /// </summary>
        protected const int MAX_LENGTH_PROFILE_NAME = 12;

        /// <summary>
        /// Número de intentos de comprobación de inicialización de UUID
        /// </summary>
        protected const int RETRIES_CHECK_UUID_INITIALIZED = 20;
        /// <summary>
        /// Tiempo (ms) de espera entre lecturas para comprobar la inicialización
        /// </summary>
        protected const int TIME_CHECK_DATA_INITIALIZED = 500;

        /// <summary>
        /// Número de intentos de comprobación de transacciones
        /// </summary>
        private const int MAX_RETRIES_CHECK_TRANSACTIONS = 250;
        /// <summary>
        /// Tiempo (ms) de espera entre lecturas para comprobar la transaccion
        /// </summary>
        private const int TIME_RETRY_CHECK_TRANSACTIONS = 10;
        #endregion 

        #region Enumerados Públicos
        /// <summary>
        /// Estado de las estaciones
        /// </summary>
        internal enum StationState
        {
            Unknown,
            Connected,
            Disconnected,
            Initiating,
            Boot
        }

        /// <summary>
        /// Versión del protocolo
        /// </summary>
        public enum Protocol
        {
            /// <summary>
            /// Protocolo indefinido
            /// </summary>
            Protocol_undefined = 0,
            /// <summary>
            /// Protocolo Versión 01
            /// </summary>
            Protocol_01 = 1,
            /// <summary>
            /// Protocolo Versión 02
            /// </summary>
            Protocol_02 = 2
        }
        #endregion

        #region Variables de clase
        /// <summary>
        /// Número máximo de transacciones almacenadas
        /// </summary>
        private const int MAX_ENDED_TRANSACTIONS = 20;

        /// <summary>
        /// Tipo de estación
        /// </summary>
        public eStationType StationType { get; protected set; }

        /// <summary>
        /// Estado de la estación
        /// </summary>
        public StationState State { get; protected set; } = StationState.Initiating;

        /// <summary>
        /// Datos de Actualizacion de software
        /// </summary>
        protected UpdateData _updateData;

        /// <summary>
        /// Número de dispositivo de la estación
        /// </summary>
        protected byte _stationNumDevice;

        /// <summary>
        /// Protocolo utilizado por la estación
        /// </summary>
        protected Protocol _frameProtocol;

        /// <summary>
        /// Protocolo de las funciones utilizadas por la estación
        /// </summary>
        protected Protocol _commandProtocol;

        /// <summary>
        /// Medio de transmisión de comunicación
        /// </summary>
        protected LannoTia.Modules.CommunicationMILEVIA.StationCommunication.Station_Com _station_Com;

        /// <summary>
        /// Lista de datos del modo continuo
        /// </summary>
        protected ContinuousModeQueueListStation _continuousModeQueueList;

        /// <summary>
        /// Estructura de datos del estado de la estación
        /// </summary>
        protected readonly StationData _stationData = new StationData();

        /// <summary>
        /// Estructura de datos del estado de los puertos de la estación
        /// </summary>
        protected PortData[] _portData = new PortData[0];

        /// <summary>
        /// Interpretador de frames recibidas por la estación
        /// </summary>
        protected Frames.ReceiveFrame _receiveFrame;

        /// <summary>
        /// Actualizacion del micro01
        /// </summary>
        protected CUpdateFirmware01 _updateFirmware01;

        /// <summary>
        /// Actualizacion del micro02
        /// </summary>
        protected CUpdateFirmware02 _updateFirmware02;

        /// <summary>
        /// Evento de desconexion
        /// </summary>
        protected StationDisconnectedEventHandler StationDisconnectedEvent;

        /// <summary>
        /// Evento de inicialización
        /// </summary>
        protected InitializedEventHandler InitializedEvent;

        /// <summary>
        /// Evento de fin de actualización de microprocesador
        /// </summary>
        protected UpdateMicroFirmwareFinishedEventHandler UpdateMicroFirmwareFinishedEvent;
        #endregion

        #region Eventos
        /// <summary>
        /// Se añade un manejador para el evento de desconexion
        /// </summary>
        internal event StationDisconnectedEventHandler StationDisconnected
        {
            add
            {
                // The add and remove accessors write to the protected delegate field, so
                // subclasses can raise the event directly through StationDisconnectedEvent.
                StationDisconnectedEvent += value;
            }
            remove
            {
                StationDisconnectedEvent -= value;
            }
        }

        /// <summary>
        /// Se añade un manejador para el evento de inicialización
        /// </summary>
        internal event InitializedEventHandler Initialized
        {
            add
            {
                // Handlers are stored in InitializedEvent, which CheckDataInitialized invokes with
                // the station UUID.
                InitializedEvent += value;
            }
            remove
            {
                InitializedEvent -= value;
            }
        }

        /// <summary>
        /// Se añade un manejador para el evento de finalización de actualización de microprocesador
        /// </summary>
        internal event UpdateMicroFirmwareFinishedEventHandler UpdateMicroFirmwareFinished
        {
            add
            {
                // Handlers are stored in UpdateMicroFirmwareFinishedEvent, so a subclass can raise
                // it when a microprocessor update ends.
                UpdateMicroFirmwareFinishedEvent += value;
            }
            remove
            {
                UpdateMicroFirmwareFinishedEvent -= value;
            }
        }
        #endregion

        #region Excepciones lanzadas por las clases
        /// <summary>
        /// Texto de excepción Puerto fuera de rango
        /// </summary>
        public string EXCEPTION_PORT_RANGE = "Port not int range";

        /// <summary>
        /// Texto de excepción Temperatura fuera de rango
        /// </summary>
        public string EXCEPTION_TEMPERATURE_RANGE = "Temperature out of range";

        /// <summary>
        /// Texto de excepción Funcion no soportada por la estación conectada
        /// </summary>
        public string EXCEPTION_FUNCTION_NOT_SUPPORTED = "Function not supported by this station model";

        /// <summary>
        /// Texto de excepción Tool Id No vállido
        /// </summary>
        public string EXCEPTION_TOOL_NOT_SUPPORTED = "Tool not supported by this station model";

        /// <summary>
        /// Texto de excepción Power fuera de rango
        /// </summary>
        public string EXCEPTION_POWER_RANGE = "Power out of range";

        /// <summary>
        /// Texto de excepción Id Peripheral No vállido
        /// </summary>
        public string EXCEPTION_PERIPHERAL_NOT_FOUND = "Peripheral ID not found";

        /// <summary>
        /// Texto de excepción Flow fuera de rango
        /// </summary>
        public string EXCEPTION_FLOW_RANGE = "Flow out of range";

        /// <summary>
        /// Texto de excepción Tiempo fuera de rango
        /// </summary>
        public string EXCEPTION_TIME_RANGE = "Time not in range";

        /// <summary>
        /// Texto de excepción Programa fuera de rango
        /// </summary>
        public string EXCEPTION_PROGRAM_RANGE = "Program not in range";

        /// <summary>
        /// Texto de excepción Nombre erroneo en perfil o nombre de estación.
        /// La longitud máxima del perfil es menor que la de Nombre de estación
        /// </summary>
        public string EXCEPTION_INVALID_NAME = "Invalid name";

        /// <summary>
        /// Formato incorrecto
        /// </summary>
        public string EXCEPTION_INVALID_FORMAT = "Invalid format";

        /// <summary>
        /// Cola no existente
        /// </summary>
        public string EXCEPTION_NON_EXISTENT_QUEUE = "There is no queue of continuous mode";
        #endregion

        #region Constructores y Destructor
        /// <summary>
        /// Constructor de la estación
        /// </summary>
        /// <param name="connectionData">Parámetros de configuración de la estación</param>
        /// <param name="station_Com">Sistema de comunicación de la estación</param>
        public Station(LannoTia.Modules.SearchMILEVIA.CConnectionData connectionData,
            LannoTia.Modules.CommunicationMILEVIA.StationCommunication.Station_Com station_Com)
        {
            // With null connection data the constructor stops here. The protocols and device
            // number are left at their defaults, _station_Com and _continuousModeQueueList stay
            // null, and _portData stays an empty array. Any method that relies on them will then
            // fail or find no ports.
            if (connectionData == null)
                return;

            _stationNumDevice = connectionData.StationNumDevice;
            _commandProtocol = connectionData.CommandProtocol;
            _frameProtocol = connectionData.FrameProtocol;
            _station_Com = station_Com;
            // Every station starts its continuous-mode queue list at the default Normal speed.
            _continuousModeQueueList = new ContinuousModeQueueListStation(DEFAULT_STATION_CONTINUOUSMODE_SPEED);

            _stationData.Info.Version_Software = connectionData.SoftwareVersion;
            _stationData.Info.Version_Hardware = connectionData.HardwareVersion;
            // The protocol is stored as a two-digit string, for example Protocol_02 becomes "02"
            // and Protocol_undefined becomes "00". It is set before ConfigureStation because that
            // method passes Info.Protocol to the features initializer.
            _stationData.Info.Protocol = ((int)(connectionData.CommandProtocol)).ToString("00");
            // ConfigureStation must run before ConfigurePorts, because ConfigurePorts reads
            // Info.Model, which ConfigureStation fills in.
            ConfigureStation(connectionData.StationModel);
            ConfigurePorts(_stationData.Info.Model);
        }

        /// <summary>
        /// Método para liberar los recursos de la estación
        /// </summary>
        public virtual void Dispose()
        {
            // In the base class Dispose always throws. A subclass must override it to release
            // anything.
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones protegidas generales
        /// <summary>
        /// Actualiza el valor de 'StationData'
        /// </summary>
        /// <param name="stationModel"></param>
        protected void ConfigureStation(string stationModel)
        {
            // Model, type and version are all derived from the single model string by CModelData.
            // Features are then rebuilt from those three values and the protocol, so calling this
            // again replaces the previous features object.
            CModelData stationModelData = new CModelData(stationModel);
            _stationData.Info.Model = stationModelData.Model;
            _stationData.Info.ModelType = stationModelData.ModelType;
            _stationData.Info.ModelVersion = stationModelData.ModelVersion;

            // Features
            _stationData.Info.Features = new CFeatures();
            // Features is passed by ref, so SetModel can fill in or replace the object just
            // created on the line above.
            CFeaturesDataInitializer.SetModel(ref _stationData.Info.Features, _stationData.Info.Model,
                _stationData.Info.ModelType, _stationData.Info.ModelVersion, _stationData.Info.Protocol);
        }

        /// <summary>
        /// Actualiza el valor de '_tools' y '_numPorts' en función del número de herramientas soportadas
        /// </summary>
        /// <param name="model">Modelo de la estación</param>
        protected void ConfigurePorts(string model)
        {
            CStationsConfiguration stationConfiguration = new CStationsConfiguration(model);
            CStationTools.GenericStationTools[] SupportedTools = stationConfiguration.SupportedTools;

            // Se crean los PortData
            _portData = new PortData[stationConfiguration.Ports];
            for (int port = 0; port < _portData.Length; port++)
            {
                _portData[port] = new PortData(SupportedTools.Length, 3);
                for (int tool = 0; tool < SupportedTools.Length; tool++)
                {
                    // This keeps the tool order identical on every port, which GetToolIndex relies
                    // on when it reads only port 0.
                    _portData[port].ToolSettings[tool].Tool = SupportedTools[tool];
                }
            }
        }

        /// <summary>
        /// Comprueba periódicamente si el UUID de la estación se ha inicializado
        /// </summary>
        /// <returns>False si no se ha inicalizado al salir del bucle de comprobación</returns>
        protected bool TrySetUUID()
        {
            // SetTransaction, SetControlMode, SetNewStationUUID and UUID all throw in this base
            // class. A subclass must override every one of them before this method can succeed.
            uint transaction = SetTransaction();

            // Se cambia el modo de conexión
            int retriesConnectionMode = RETRIES_CHECK_UUID_INITIALIZED;

            // The loop allows 20 checks with a 100 ms pause after each, so it gives up after about
            // 2 s. The pause here is a literal 100 ms; it does not use
            // TIME_CHECK_DATA_INITIALIZED.
            while (retriesConnectionMode > 0)
            {
                if (QueryEndedTransaction(transaction))
                {
                    // If the station already reports a UUID once the transaction ends, it is kept
                    // and no new one is created.
                    if (!string.IsNullOrEmpty(_stationData.Info.UUID))
                        break; // La estación ya ha obtenido UUID

                    // Nuevo UUID
                    SetControlMode(ControlModeConnection.WORKSHOP);
                    SetNewStationUUID();
                    SetControlMode(ControlModeConnection.STANDARD);
                    break;
                }

                retriesConnectionMode--;
                Thread.Sleep(100);
            }

            // This reads the virtual UUID property, not _stationData.Info.UUID. The result
            // therefore follows the subclass's override. It is false if the loop timed out and no
            // UUID exists.
            return !string.IsNullOrEmpty(UUID);
        }

        /// <summary>
        /// Comprueba periodicamente si se han obtenido los datos de inicialización de la estación
        /// </summary>
        protected void CheckDataInitialized()
        {
            // State becomes Connected and InitializedEvent fires even if the wait timed out,
            // because WaitQueryTransaction does not report timeouts.
            WaitQueryTransaction(SetTransaction());
            State = StationState.Connected;
            // The null-conditional means the event is skipped when no handler is subscribed.
            // Handlers receive the UUID read at this moment.
            InitializedEvent?.Invoke(UUID);
        }

        /// <summary>
        /// Finaliza el bootloader de la estación
        /// </summary>
        public virtual void EndBootloader()
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones —> Stations
        /// <summary>
        /// Obtiene si un puerto está activo o no
        /// </summary>
        /// <param name="port"></param>
        /// <returns>OnOff activado/desactivado</returns>
        public virtual General.OnOff GetEnabledPort(Port port)
        {
            // Query methods that a model does not support return a neutral default, such as OFF,
            // 0, an empty object or a default enum value. Setters throw instead, so a failed read
            // is silent but a failed write is not.
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Activa o desactiva un puerto de la estación
        /// </summary>
        /// <param name="port">Puerto a activar/desactivar</param>
        /// <param name="enabled">OnOff activado/desactivado</param>
        public virtual void SetEnabledPort(Port port, General.OnOff enabled)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones —> Stations —> Generic Port Tool
        /// <summary>
        /// Función que retorna el ToolId elegido por el usuario en un puerto.
        /// No indica si dicho puerto esta conectado a una estacion.dinamico
        /// </summary>
        /// <param name="port"> ID del puerto </param>
        /// <returns> retorna la herramienta actual del puerto </returns>
        public virtual CStationTools.GenericStationTools GetPortToolID(Port port)
        {
            //FunctionNotSupported
            return CStationTools.GenericStationTools.TOOL_UNKNOWN;
        }

        /// <summary>
        /// Obtiene valor de la temperatura seleccionada de una herramienta conectada.
        /// </summary>        
        /// <param name="port">ID del puerto</param>
        /// <returns>Temperatura seleccionada</returns>        
        public virtual EvsaTix.Units.CTemperature GetPortToolSelectedTemp(Port port)
        {
            //FunctionNotSupported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Establece un valor de la temperatura seleccionada de una herramienta conectada.
        /// </summary>        
        /// <param name="port">ID del puerto</param>
        /// <param name="temperature">Temperatura seleccionada</param>
        public virtual void SetPortToolSelectedTemp(Port port, EvsaTix.Units.CTemperature temperature)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Establece un valor de la temperatura seleccionada de una herramienta conectada de forma temporal.
        /// Esta no se guarda en la memoria no volátil
        /// </summary>        
        /// <param name="port">ID del puerto</param>
        /// <param name="temperature">Temperatura seleccionada</param>
        public virtual void SetPortToolSelectedTempVolatile(Port port, EvsaTix.Units.CTemperature temperature)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene el flujo de aire seleccionado de una herramienta conectada.
        /// </summary>        
        /// <param name="port">ID del puerto</param>
        /// <returns>Flujo de aire seleccionado</returns>        
        public virtual int GetPortToolSelectedFlow(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Establece el flujo de aire seleccionado de una herramienta conectada.
        /// </summary>        
        /// <param name="port">ID del puerto</param>
        /// <param name="flow">Flujo de aire seleccionado</param>
        public virtual void SetPortToolSelectedFlow(Port port, int flow)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene la temperatura externa seleccionada de una herramienta conectada
        /// </summary>        
        /// <param name="port">ID del puerto</param>
        /// <returns></returns>        
        public virtual EvsaTix.Units.CTemperature GetPortToolSelectedExternalTemp(Port port)
        {
            //FunctionNotSupported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Establece la temperatura externa seleccionada de una herramienta conectada
        /// </summary>        
        /// <param name="port">ID del puerto</param>
        /// <param name="temperature"></param>
        public virtual void SetPortToolSelectedExternalTemp(Port port, EvsaTix.Units.CTemperature temperature)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Devuelve la potencia en si entera (0 - maxima potencia de cada estacion en watios) seleccionada para una tool.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortSelectedPower(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Establece la potencia en porcentaje (0 - 100) sobre la maxima potencia de cada estacion en watios seleccionada para una tool.
        /// Devuelve excepcion en caso de estar fuera de rango u otro problema
        /// </summary>
        /// <param name="port"></param>
        /// <param name="value"></param>
        public virtual void SetPortSelectedPower(Port port, int value)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el valor de temperatura (y sus unidades) seleccionada por el usuario. Si no existen unidades introducidas (255) 
        /// esta función devolverá la temperatura en las unidades de la estación MILEVIA.
        /// Función asociada a external/probe temperature sensor
        /// </summary>
        /// <param name="TCchannel">(1 ó 2) Canal TC de la estación </param>
        /// <returns>Temperatura seleccionada con las unidades pertenecientes</returns>        
        public virtual EvsaTix.Units.CTemperature GetExternalTCSelectedTemp(byte TCchannel)
        {
            //FunctionNotSupported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Función que cambia el valor de temperatura seleccionada por parte del usuario. EL valor se guarda en las unidades de la estación.
        /// Función asociada a external/probe temperature sensor
        /// </summary>
        /// <param name="TCchannel">(1 ó 2) Canal TC de la estación</param>
        /// <param name="temperature">Temperatura seleccionada con las unidades pertenecientes</param>
        public virtual void SetExternalTCSelectedTemp(byte TCchannel, EvsaTix.Units.CTemperature temperature)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones —> Stations —> Generic Port Tool Actual

        /// <summary>
        /// Función que devuelve el valor de temperatura real de la herramienta conectada en el puerto indicado. Estas unidades se corresponden
        /// con las unidades de la estación MILEVIA (Celsius, Fahrenheit o Virtual).
        /// </summary>
        /// <param name="port"> ID del puerto </param>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetPortToolActualTemp(Port port)
        {
            //FunctionNotSupported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Devuelve el porcentaje de potencia de la estación MILEVIA respecto de su potencia máxima (watios) que se está aplicando a la herramienta en el puerto
        /// seleccionado. Independientemente de la modalidad de la estación (FE o PH).
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortActualPower(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el flujo real de aire que está circulando actualmente por la herramienta.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortActualFlow(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve la velocidad real del desoldador en RPMs 
        /// </summary>
        /// <param name="Port">ID del puerto</param>
        /// <returns>Velocidad real del desoldador</returns>
        public virtual int GetPortSpeed_RPM(Port Port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el número de intakes.
        /// </summary>
        /// <param name="port">ID del puerto</param>
        /// <returns>Número de intakes</returns>
        public virtual int GetPortStandIntakes(Port Port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que establece el número de intakes
        /// </summary>
        /// <param name="port"></param>
        /// <param name="intakes"></param>
        public virtual void SetPortStandIntakes(Port Port, int intakes)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve un valor (On/Off) para la activación del encendido de la tool en modo trabajo en el puerto indicado.
        /// </summary>
        /// <param name="Port"></param>
        /// <param name="intake"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortIntakeActivation(Port Port, ToolStatus_FE intake)
        {
            //FunctionNotSupported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que establece el valor (On/Off) para la activación del encendido de la tool en modo trabajo en el puerto indicado.
        /// N2 OFF: Se desactiva el N2 automáticamente en ambos intakes. N2 ON: Se activa en el intake indicado en la función.
        /// </summary>
        /// <param name="Port"></param>
        /// <param name="activated"></param>
        public virtual void SetPortWorkIntakeActivation(Port Port, General.OnOff activated)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el tiempo (00.0 a 40.0) de cebado de aspiración del modo trabajo de la tool en el puerto indicado.
        /// </summary>
        /// <param name="Port"></param>
        /// <returns></returns>
        public virtual int GetPortSuctionDelay(Port Port, ToolStatus_FE intake)
        {
            //FunctionNotSupported
            return 0;
        }

        public virtual void SetPortSuctionDelay(Port Port, ToolStatus_FE intake, int delay)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el tiempo restante (00.0 a 99.9) de activación de la aspiración del modo trabajo en el puerto indicado.
        /// </summary>
        /// <param name="Port"></param>
        /// <returns></returns>
        public virtual int GetPortTimeToStopSuction(Port Port, ToolStatus_FE intake)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función opbsoleta modo ololete desoldador sin anulacion
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual DispenserMode GetPortDispenserMode(Port port)
        {
            //FunctionNotSupported
            return DispenserMode.OFF;
        }

        /// <summary>
        /// Función opbsoleta modo ololete desoldador sin anulacion
        /// </summary>
        /// <param name="port"></param>
        /// <param name="mode"></param>
        /// <param name="nbrProgram"></param>
        public virtual void SetPortDispenserMode(Port port, DispenserMode mode, byte nbrProgram)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función Modo Clean/Cleaner sin anulacion
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual CleanerMode GetPortCleanerMode(Port port)
        {
            //FunctionNotSupported
            return CleanerMode.DETECTION_NO;
        }

        /// <summary>
        /// Función Modo Clean/Cleaner sin anulacion
        /// </summary>
        /// <param name="port"></param>
        /// <param name="mode"></param>
        public virtual void SetPortCleanerMode(Port port, CleanerMode mode)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// La velocidad fija/máxima del puerto/Anulación tipo de velocidad tendrá la disponiblidad que tenga la estación a la que
        /// este conectado el puerto. Velocidad del motor del desoldador indicada en unidades S_xxx o R_xxx.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual EvsaTix.Units.CSpeed GetPortSpeed(Port port)
        {
            //FunctionNotSupported
            return new EvsaTix.Units.CSpeed();
        }

        /// <summary>
        /// La velocidad fija/máxima del puerto del desoldador.Velocidad del motor del desoldador indicada en unidades S_xxx o R_xxx.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="speed"></param>
        public virtual void SetPortSpeed(Port port, EvsaTix.Units.CSpeed speed)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve la longitud de material deseada en el puerto indicado.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual EvsaTix.Units.CLength GetPortLength(Port port)
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CLength();
        }

        /// <summary>
        /// Función que establece la longitud de material deseada en el puerto indicado.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="length"></param>
        public virtual void SetPortLength(Port port, EvsaTix.Units.CLength length)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el estado de los motores del puerto indicado.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortMotorsState(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que establece el estado (activado o ginactivo) del motor del puerto indicado.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="onOff"></param>
        public virtual void SetPortMotorsState(Port port, General.OnOff onOff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el estado de la cortina del puerto indicado.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortDoorsState(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que devuelve el estado del feeding en el puerto indicado.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortFeedingState(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que devuelve el porcentaje que indica el estado del feeding en el puerto indicado.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual ushort GetPortFeedingPercent(Port port)
        {
            //FunctionNotSypported
            return 0;
        }

        /// <summary>
        /// Función que devuelve la longitud de material que indica el estado del feeding en el puerto indicado.
        /// Esto solo es valido cuando el encoder esta conectado
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual EvsaTix.Units.CLength GetPortFeedingLength(Port port)
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CLength();
        }

        /// <summary>
        /// Función que devuelve el número de programa del perfil secuencial que se está ejecutando actualmente.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual byte GetPortCurrentProgramStep(Port port)
        {
            //FunctionNotSypported
            return 0;
        }

        /// <summary>
        /// Función que devuelve la información sobre el estado del sensor externo de temperatura al que esta conectado. Ademas, en caso de haber  encontrado un fallo 
        /// o warning en una secuencia de lectura del sensor TC, se indica el sensor en el cúal esta el fallo/warning.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual TC_Warning GetExternalTCWarning(byte TCchannel)
        {
            //FunctionNotSypported
            return TC_Warning.NONE;
        }

        /// <summary>
        /// Función que devuelve el tipo de accionamiento pedal de la tool en el puerto indicado. 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual CPeripheralData.PedalAction GetPortActivationPedal(Port Port)
        {
            //FunctionNotSypported
            return CPeripheralData.PedalAction.LEVER;
        }

        /// <summary>
        /// Función que establece el tipo de accionamiento pedal en la tool en el puerto indicado.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual void SetPortActivationPedal(Port Port, CPeripheralData.PedalAction activation)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el modo del pedal en la tool en el puerto indicado.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual CPeripheralData.PedalMode GetPortPedalMode(Port Port)
        {
            //FunctionNotSypported
            return CPeripheralData.PedalMode.DEFAULT;
        }

        /// <summary>
        /// Función que establece el modo del pedal en la tool en el puerto indicado.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual void SetPortPedalMode(Port Port, CPeripheralData.PedalMode mode)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el estado actual en que se encuentra el filtro de la estación en el puerto indicado
        /// 0% Todo correcto
        /// 99% Falta muy poco para el fin de su duración
        /// 100% Cambiar el filtro
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortFilterStatus(Port Port)
        {
            //FunctionNotSypported
            return 0;
        }

        /// <summary>
        /// Función que sirve para resetear el estado del filtro de la estación de puerto indicado
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual void SetPortResetFilter(Port Port)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene el modo de trabajo del puerto para una estación de Pre-Heater
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual PortWorkMode_PH GetPortWorkMode(Port port)
        {
            //FunctionNotSypported
            return PortWorkMode_PH.OFF;
        }

        /// <summary>
        /// Cambia el modo de trabajo del puerto para una estación de Pre-Heater
        /// </summary>
        /// <param name="port"></param>
        /// <param name="workMode"></param>
        public virtual void SetPortWorkMode(Port port, PortWorkMode_PH workMode)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene las zonas activas del puerto para una estación de Pre-Heater
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual Zone_PH GetPortActiveZones(Port port)
        {
            //FunctionNotSypported
            return Zone_PH.NONE;
        }

        /// <summary>
        /// Cambia las zonas activas del puerto para una estación de Pre-Heater
        /// </summary>
        /// <param name="port"></param>
        /// <param name="zone"></param>
        public virtual void SetPortActiveZones(Port port, Zone_PH zone)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones —> Stations —> Generic Port Tool Actual PH

        /// <summary>
        /// En caso de estar el TC activo, se muestra el valor de temperatura real de este, en caso contrario se devuelve ZERO_KELVIN_IN_CELSIUS
        /// Esto es util para estaciones con sistema FE/PH
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetPortToolProtectionTC_Temp(Port port)
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }
        #endregion

        #region Funciones —> Stations —> Generic Port Tool Actual External TC
        /// <summary>
        /// Función que devuelve el valor real de temperatura a la que se encuentra el sensor de temperatura externo en el puerto indicado. 
        /// En caso de no encontrar conectado un TC la estación establece un valor temperatura entorno al ZERO_KELVIN_IN_CELSIUS 
        /// Ahora mismo la version de esta estacion esta por debajo (incluido) 01.50, para el desoldador (modo secuencial) es asi
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetPortActualExternalTemp(Port port)
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Función que devuelve el valor real de temperatura a la que se encuentra el sensor de temperatura externo en el puerto indicado. 
        /// En caso de no encontrar conectado un TC la estación establece un valor temperatura entorno al ZERO_KELVIN_IN_CELSIUS 
        /// Ahora mismo la version de esta estacion esta por debajo (incluido) 01.50, para el desoldador (modo secuencial) es asi
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetActualExternalTCTemp(byte TCchannel)
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }
        #endregion

        #region Funciones —> Stations —> Generic Port Tool Stat
        /// <summary>
        /// Función que devuelve la información sobre posibles errores en el mismo puerto que se indica. Esta función indica el estado de error 
        /// de la estación (No tiene por qué coincidir con las luces de error o de temperatura inestable). En modelos FE y con anulacion 0x302 TOOL_ERROR_PROTECTION. 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual CToolError.ToolError GetPortError(Port port)
        {
            //FunctionNotSypported
            return CToolError.ToolError.NO_ERROR;
        }

        /// <summary>
        /// Función que devuelve el estado actual en que se encuentra el MOS de potencia de la estación, indicado en grado Celsius. 
        /// El valor nunca será superior a 90 grados, en caso de sobrepasarlos la estación se apagara. Con esta función se consulta en cada puerto pero
        /// es la estacion la que lo mide
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetPortMOStemp(Port port)
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Función que devuelve que modo de funcionamento futuro se ha activado en puerto indicado de la estación. 
        /// Son modos alternativos no mutuamente exclusivos.SLEEP -> HIBERNATION -> STOP. La suma del tiempo en modo SLEEP y HIBERNATION debe ser
        /// inferior al tiempo en STOP.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual ToolFutureMode GetPortFutureMode(Port port)
        {
            //FunctionNotSypported
            return ToolFutureMode.UNKNOWN;
        }

        /// <summary>
        /// Función que devuelve el valor en minutos que falta para alcanzar el modo de funcionamiento futuro indicado. 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortTimeToFutureMode(Port port)
        {
            //FunctionNotSypported
            return 0;
        }

        /// <summary>
        /// Función que indica el estado del detector de la tool cuando esta en el soporte. (Sensor en el soporte de la tool)
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortStandStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que indica el estado de los modos sleep (adormecida) o no
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortSleepStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que indica el estado de los modos hibernation (hibernada) o no
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortHibernationStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que indica el estado del extractor en la herramienta 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortExtractorStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Retorna un valor del estado del desoldador
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortDesolderStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que indica el estado de la detección de actividad del pedal en la tool en el puerto indicado. Si esta activo una accion sobre el pedal ON sino OFF
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortPedalStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que indica si esta conectado el pedal en la tool en el puerto indicado. Si esta conectado ON sino OFF
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortPedalConnectedStatus(Port port)
        {
            //FunctionNotSypported
             return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que indica el estado de la aspiración interna en la herramienta de soldado 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortInternalFanStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que indica el estado de la zona Fast de la herramienta 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortZoneAStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que indica el estado de la zona Eficient de la herramienta 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortZoneBStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que indica si se detecta petición de usuario para activar la aspiración 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortSuctionRequestedStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que modifica el estado de la aspiración externa (si está conectada) en la herramienta de soldado 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortSuctionStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        public virtual void SetPortSuctionStatus(Port port, General.OnOff onoff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que indica si se detecta petición de usuario para activar el calentador 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortHeaterRequestedStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que detecta activación del calentador en la herramienta 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortHeaterStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        public virtual void SetPortHeaterStatus(Port port, General.OnOff onoff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que indica el estado de la fase Cooling en la herramienta 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortCoolingStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que indica el tiempo restante para que una de las herramientas del puerto indicado entre en el estado de temperatura sin calentamiento. 
        /// Esto le puede ocurrir a la herramienta pasada la ventana de T o a fusión del metal.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortTimeToStopStatus(Port port)
        {
            //FunctionNotSypported
            return 0;
        }
        #endregion

        #region Funciones —> Stations —> Generic Port Tool Regulation
        /// <summary>
        /// Establece el tiempo en segundos que las herramientas del puerto mantendrán la temperatura After Delay time inicilizado a 99.
        /// Permite establecer un tiempo finito de calentamiento en el puerto cuando no se realiza ninguna acción sobre las herramientas
        /// del mismo (Temporizador de calentamiento). Cuando se llega a este tiempo máximo de calentamiento, la temperatura disminuirá
        /// paulatinamente. Se debe usar junto con la funcion SetPortToolStopMode. Modelos: todos los FE
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortTimeToStop(Port port)
        {
            //FunctionNotSypported
            return 0;
        }

        /// <summary>
        /// Establece el tiempo en segundos que las herramientas del puerto mantendrán la temperatura después de realizarse su última acción (After Delay time inicilizado a 99).
        /// Permite establecer un tiempo finito de calentamiento en el puerto cuando no se realiza ninguna acción sobre las herramientas
        /// del mismo (Temporizador de calentamiento). Cuando se llega a este tiempo máximo de calentamiento, la temperatura disminuirá
        /// paulatinamente. Se debe usar junto con la funcion SetPortToolStopMode.Modelos: todos los FE
        /// </summary>
        /// <param name="port"></param>
        /// <param name="value"></param>
        public virtual void SetPortTimeToStop(Port port, int value)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones —> Stations —> Generic Port Tool Profile
        /// <summary>
        /// Función que devuelve si ON u OFF para mostrar los atajos de soldadura/acciones de la herramienta en el cabezal de la estación
        /// OFF no mostrar ON mostrar cuando el perfil de sodadura este activo
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortToolProfileMode(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que establece los atajos de soldadura/acciones del conjunto de herramientas del puerto seleccionado.
        /// OFF no mostrar ON mostrar cuando el perfil de sodadura este activo.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="mode"></param>
        public virtual void SetPortProfileMode(Port port, General.OnOff onoff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que establece los atajos de soldadura/acciones en puerto indicado.
        /// OFF no mostrar ON mostrar cuando el perfil de sodadura este activo
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="onoff"></param>
        public virtual void SetPortToolProfileMode(Port port, CStationTools.GenericStationTools tool, General.OnOff onoff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve la configuración de fábrica (seleccionada mediante ToolID) para el puerto indicado y la tool indicada.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual void ResetPortToolSettings(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones —> Stations —> Generic Port Tool Temp Levels
        /// <summary>
        /// Función que devuelve el valor de temperatura del modo FIX para el puerto indicado.
        /// Cuando se desactiva el modo levels, FIX sera FIX1
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetPortToolFixTemp(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Función que establece el valor de temperatura del modo FIX para el puerto indicado.
        /// Cuando se desactiva el modo levels, FIX sera FIX1
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="temperature"></param>
        public virtual void SetPortToolFixTemp(Port port, CStationTools.GenericStationTools tool, EvsaTix.Units.CTemperature temperature)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el nivel seleccionado en el modo levels para el puerto y la herramienta conectada en un puerto de la
        /// estación. Si el modo levels no esta activo es la consulta de Fix lo que se devolverá
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <returns></returns>
        public virtual ToolTemperatureLevels GetPortToolSelectedTempLevel(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            return ToolTemperatureLevels.NO_LEVELS;
        }

        /// <summary>
        /// Función que devuelve el on/off de los Levels (disponible en las estaciones que sí que tienen Levels).
        /// Es decir, si está On (activado) te devuelve el nivel de levels que esté marcado. 
        /// Si está off (desactivado), te devuelve la info de Fix (1) de temperatura.      
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortToolSelectedTempLevelsEnabled(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que establece el nivel seleccionado en el modo levels para el puerto y la herramienta conectada en un puerto de la
        /// estación. En caso de estar desactivada los modos level en la configuración de la estación se activaran, es decir, se necesitara
        /// llamar a la función SetPortToolSelectedTempLevelsEnabled.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="level"></param>
        public virtual void SetPortToolSelectedTempLevels(Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que establece de forma independiente el estado de los Levels (disponible en las estaciones que sí que tienen Levels).
        /// Es decir, si está On (activado) te devuelve el nivel de levels que esté marcado. 
        /// Si está off (desactivado), te devuelve la info de Fix (1) de temperatura.       
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="_onoff"></param>
        public virtual void SetPortToolSelectedTempLevelsEnabled(Port port, CStationTools.GenericStationTools tool, General.OnOff _onoff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el valor de temperatura de los niveles de temperatura para el puerto y la herramienta conectada en un puerto
        /// de la estación
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetPortToolTempLevel(Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level)
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Función que devuelve el estado de los niveles de temperatura siendo OFF ese estado o NO accesible por la estación.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortToolTempLevelEnabled(Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que establece el valor de temperatura de los niveles de temperatura para el puerto y la herramienta conectada en un puerto
        /// de la estación
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="level"></param>
        /// <param name="temperature"></param>
        public virtual void SetPortToolTempLevel(Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level, EvsaTix.Units.CTemperature temperature)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que establece el estado de los niveles de temperatura no disponible por la estación.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="level"></param>
        /// <param name="onoff"></param>
        public virtual void SetPortToolTempLevelEnabled(Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level, General.OnOff onoff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que establece el estado de los niveles de temperatura no disponible por la estación.
        /// </summary>
        /// <param name="port">Puerto</param>
        /// <param name="tool">Herramienta</param>
        /// <param name="LevelsOnOff">Activacion/desactivacion de niveles (estado OFF es FIX)</param>
        /// <param name="LevelSelected">Nivel Seleccionado</param>
        /// <param name="Level1OnOff">Activacion/desactivacion de temperatura</param>
        /// <param name="Level1Temp">Temperatura de Nivel 1</param>
        /// <param name="Level2OnOff"> ... </param>
        /// <param name="Level2Temp"> ... </param>
        /// <param name="Level3OnOff"> ... </param>
        /// <param name="Level3Temp"> ... </param>
        public virtual void SetPortToolLevels(Port port, CStationTools.GenericStationTools tool, General.OnOff LevelsOnOff, ToolTemperatureLevels LevelSelected,
            General.OnOff Level1OnOff, EvsaTix.Units.CTemperature Level1Temp, General.OnOff Level2OnOff, EvsaTix.Units.CTemperature Level2Temp, General.OnOff Level3OnOff, EvsaTix.Units.CTemperature Level3Temp)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }


        /// <summary>
        /// Función que establece el estado de los niveles de temperatura no disponible por la estación.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="onoff"></param>
        /// <param name="level"></param>
        /// <param name="temperaturaLevel1"></param>
        /// <param name="temperaturaLevel2"></param>
        /// <param name="temperaturaLevel3"></param>

        public virtual void SetPortToolLevels(Port port, CStationTools.GenericStationTools tool, General.OnOff LevelsOnOff, ToolTemperatureLevels LevelSelected,
            General.OnOff Level1OnOff, EvsaTix.Units.CTemperature Level1Temp, int flowLevel1, EvsaTix.Units.CTemperature tempExternalLevel1, 
            General.OnOff Level2OnOff, EvsaTix.Units.CTemperature Level2Temp, int flowLevel2, EvsaTix.Units.CTemperature tempExternalLevel2, 
            General.OnOff Level3OnOff, EvsaTix.Units.CTemperature Level3Temp, int flowLevel3, EvsaTix.Units.CTemperature tempExternalLevel3)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el valor de flujo de los niveles de flujo para el puerto y la herramienta conectada en un puerto de la estación
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public virtual int GetPortToolFlowLevel(Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level)
        {
            //FunctionNotSypported
            return 0;
        }

        /// <summary>
        /// Función que establece el valor de flujo de los niveles de flujo para el puerto y la herramienta conectada en un puerto de la estación.
        /// La unidad de los valores son (mlfm).
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="level"></param>
        /// <param name="flow">Para las estaciones MH -> En mililitros por minuto (mlpm)</param>
        public virtual void SetPortToolFlowLevel(Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level, int flow)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el valor de aspiración de la tool conectada en un puerto de la estación para las estaciones que sólo tienen un nivel de aspiración
        /// La unidad de los valores son (mlfm).
        /// </summary>
        /// <param name="Port"></param>
        /// <returns></returns>
        public virtual SuctionLevel GetPortSuctionLevel(Port Port)
        {
            //FunctionNotSypported
            return SuctionLevel.OFF;
        }

        /// <summary>
        /// /// Función que establece el valor de aspiración de la tool conectada en un puerto de la estación para las estaciones que sólo tienen un nivel de aspiración.
        /// La unidad de los valores son (mlfm).
        /// </summary>
        /// <param name="Port"></param>
        /// <returns></returns>
        public virtual void SetPortSuctionLevel(Port Port, SuctionLevel level)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el valor de temperatura de la herramienta conectada en un puerto de la estación para las estaciones de tipo Heavy/All.
        /// Estaciones MH
        /// Modelos: MH1B-B, MH1C-B, MH1H-C, MH1S-B, MH1S-C, MHX-FrontEnds, MHX-PreHeaters, MH12-B, MH12-C, MH12-BD, MH12-CD, MH12-PD, MH25-B, MH25-C, MH25-BD, MH25-CD, MH25-PD, MH25-I
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetPortToolExternalTempLevel(Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level)
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Función que establece el valor de temperatura de la herramienta conectada en un puerto de la estación para las estaciones de tipo Heavy/All.
        /// Estaciones MH
        /// Modelos: MH1B-B, MH1C-B, MH1H-C, MH1S-B, MH1S-C, MHX-FrontEnds, MHX-PreHeaters, MH12-B, MH12-C, MH12-BD, MH12-CD, MH12-PD, MH25-B, MH25-C, MH25-BD, MH25-CD, MH25-PD, MH25-I
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public virtual void SetPortToolExternalTempLevel(Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level, EvsaTix.Units.CTemperature temperature)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que obtiene el modo en el que se encuentra la calibración del TC en el puerto indicado 
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <returns></returns>
        public virtual ToolExternalTCMode GetPortToolExternalTCMode(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            return ToolExternalTCMode.TEMPERATURE_CALIBRATION;
        }

        /// <summary>
        /// Función que establece el modo en el que se encuentra la calibración del TC en el puerto indicado 
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <returns></returns>
        public virtual void SetPortToolExternalTCMode(Port port, CStationTools.GenericStationTools tool, ToolExternalTCMode mode)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que obtiene el modo en el que se encuentra la calibración del TC externo 
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <returns></returns>
        public virtual ToolExternalTCMode GetExternalTCMode(byte TCchannel)
        {
            //FunctionNotSypported
            return ToolExternalTCMode.TEMPERATURE_CALIBRATION;
        }

        /// <summary>
        /// Función que establece el modo en el que se encuentra la calibración del TC externo 
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <returns></returns>
        public virtual void SetExternalTCMode(ToolExternalTCMode mode, byte TCchannel)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Tiempo en segundos que la herramienta mantendrá la temperatura.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="value"></param>
        public virtual int GetPortToolTimeToStop(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
           return 0;
        }

        /// <summary>
        /// Tiempo en segundos que la herramienta mantendrá la temperatura.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <param name="value"></param>
        public virtual void SetPortToolTimeToStop(Port port, CStationTools.GenericStationTools tool, int value)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el tiempo en pasar al modo sleep (adormecida) para la herramienta conectada en un puerto 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual ToolTimeSleep GetPortToolSleepDelay(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            return ToolTimeSleep.DISABLED;
        }

        /// <summary>
        /// Función que devuelve si el tiempo en pasar al modo sleep (adormecida) esta activo para la herramienta conectada en un puerto 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortToolSleepDelayEnabled(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que establece el tiempo en pasar al modo sleep (adormecida) para la herramienta conectada en un puerto 
        /// </summary>
        /// <param name="port"></param>
        /// <param name="time"></param>
        public virtual void SetPortToolSleepDelay(Port port, CStationTools.GenericStationTools tool, ToolTimeSleep delay)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que establece si el parámetro de tiempo en pasar al modo sleep (adormecida) esta activo para la herramienta conectada en un puerto 
        /// </summary>
        /// <param name="port"></param>
        /// <param name="time"></param>
        public virtual void SetPortToolSleepDelayEnabled(Port port, CStationTools.GenericStationTools tool, General.OnOff _onoff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve la consigna a alcanzar en el modo sleep (adormecida).
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetPortToolSleepTemp(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Función que establece la consigna a alcanzar en el modo sleep (adormecida).
        /// </summary>
        /// <param name="port"></param>
        /// <param name="temperature"></param>
        public virtual void SetPortToolSleepTemp(Port port, CStationTools.GenericStationTools tool, EvsaTix.Units.CTemperature temperature)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el tiempo en pasar al modo hibernation (hibernada) para la herramienta conectada en un puerto
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual ToolTimeHibernation GetPortToolHibernationDelay(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            return ToolTimeHibernation.DISABLED;
        }

        /// <summary>
        /// Función que establece si el tiempo en pasar al modo hibernation (hibernada) esta o no activo para la herramienta conectada en un puerto
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetPortToolHibernationDelayEnabled(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que establece el tiempo en pasar al modo hibernation (hibernada) para la herramienta conectada en un puerto
        /// </summary>
        /// <param name="port"></param>
        /// <param name="time"></param>
        public virtual void SetPortToolHibernationDelay(Port port, CStationTools.GenericStationTools tool, ToolTimeHibernation delay)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que establece si el tiempo en pasar al modo hibernation (hibernada) esta o no activo para la herramienta conectada en un puerto
        /// </summary>
        /// <param name="port"></param>
        /// <param name="time"></param>
        public virtual void SetPortToolHibernationDelayEnabled(Port port, CStationTools.GenericStationTools tool, General.OnOff onoff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve la consigna a alcanzar en el modo hibernation (hibernada).
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetPortToolAdjustTemp(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Función que establece la consigna a alcanzar en el modo hibernation (hibernada).
        /// </summary>
        /// <param name="port"></param>
        /// <param name="temperature"></param>
        public virtual void SetPortToolAdjustTemp(Port port, CStationTools.GenericStationTools tool, EvsaTix.Units.CTemperature temperature)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que obtiene los datos del cartucho de una herramienta concreta
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <returns></returns>
        public virtual CCartridgeData GetPortToolCartridge(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            return new CCartridgeData();
        }

        /// <summary>
        /// Función que establece los datos del cartucho de una herramienta concreta
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <returns></returns>
        public virtual void SetPortToolCartridge(Port port, CStationTools.GenericStationTools tool, CCartridgeData cartridge)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que obtiene el estado del tool start mode
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <returns></returns>
        public virtual CToolStartMode GetPortToolStartMode(Port port, CStationTools.GenericStationTools tool)
        {
            //FunctionNotSypported
            return new CToolStartMode();
        }

        /// <summary>
        /// Función que establece el estado del tool start mode
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tool"></param>
        /// <returns></returns>
        public virtual void SetPortToolStartMode(Port port, CStationTools.GenericStationTools tool, CToolStartMode value)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones —> Stations —> Control_Mode
        /// <summary>
        /// Obtiene el modo de control de la estación
        /// </summary>
        /// <returns></returns>
        public virtual ControlModeConnection GetControlMode()
        {
            //FunctionNotSypported
            return ControlModeConnection.STANDARD;
        }

        /// <summary>
        /// Función que establece el modo de control de la estación. 
        /// En modo workshop la estación descarta los tiempos de modo eco establecidos por el usuario en la estación
        /// </summary>
        /// <param name="mode"></param>
        public virtual void SetControlMode(ControlModeConnection mode)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Se pasa el control de la estacion de manual a automatico o viceversa.
        /// Ahora mismo esta funcion esta pensada para todas las estaciones manuales (es decir, para todas aquellas que necesitan el pedal para dar calor)
        /// OFF activamos el control del puerto de forma manual, es decir activamos un pedal que simule la pulsacion sobre el pedal fisico
        /// ON desactivamos el control manual del puerto y le enviamos el pedal a su estado correspondiente.
        ///
        /// Ejemplo de uso:TEL. -> Control -> Manual-OFF // Se activa el simulador de pulsaciones del pedal
        ///                                Otros comandos para realizar las acciones
        ///                       Control -> Manual-ON  // Se desactiva el simulador de pulsaciones del pedal
        /// </summary>
        /// <param name="_remote"></param>
        public virtual void SetRemoteMode(General.OnOff _OnOff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Se devuelve el estado del control de la estacion, es decir, si esta en automatico/manual o viceversa.
        /// Ahora mismo esta funcion esta pensada para todas las estaciones manuales (es decir, para todas aquellas que necesitan el pedal para dar calor)
        /// OFF un puerto activado en modo manual—> lo que lo hace en diferido de manera automatica es CUANDO la conexion se libera un tiempo 
        /// ON desactivamos el control manualmente en el puerto
        /// </summary>
        /// <returns></returns>
        public virtual General.OnOff GetRemoteMode()
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        #endregion

        #region Funciones —> Stations —> Continuous mode
        /// <summary>
        /// Función que activa el envio de datos en modo continuo para el puerto indicado.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="mode"></param>
        /// <returns>
        /// Devuelve el Id de la cola.
        /// </returns>
        public virtual uint StartContinuousMode(CContinuousModeStatus continuousModeStatus)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            // This return is never reached, because the call above always throws. The compiler
            // still requires it, since it cannot see that the call throws.
            return 0;
        }
        /// <summary>
        /// Función que desactiva el envio de datos en modo continuo para el puerto indicado.
        /// </summary>
        /// <param name="traceID">Identificador de la traza a detener</param>
        public virtual void StopContinuousMode(uint traceID)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el estado del envio de datos en modo continuo para el puerto indicado.
        /// </summary>
        /// <param name="port"></param>
        /// <returns>
        /// Port : Puerto
        /// <para>True : Modo continuo conectado</para> 
        /// False : Modo continuo desconectado</para>
        /// Speed : Velocidad de envío de datos
        /// </returns>
        public virtual CContinuousModeStatus GetContinuousMode()
        {
            //FunctionNotSypported
            return new CContinuousModeStatus();
        }
        /// <summary>
        /// Obtiene el numero de paquetes de datos recibidos en el modo continuo que no se han leido
        /// </summary>
        /// <param name="queueID"></param>
        /// <returns></returns>
        public virtual int GetContinuousModeDataCount(uint traceID)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return 0;
        }
        /// <summary>
        /// Obtiene el siguiente paquete de datos que no se ha leido del modo continuo
        /// </summary>
        /// <param name="queueID"></param>
        /// <returns></returns>
        public virtual ContinuousModeData GetContinuousModeNextData(uint traceID)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return new ContinuousModeData();
        }
        #endregion

        #region Funciones —> Stations —> General
        /// <summary>
        /// Establece la configuración por defecto de la estación. Se usa para estaciones nuevas o para poner todos los
        /// parámetros por defecto de nuevo.
        /// </summary>
        public virtual void SetDefaultStationParams()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene la versión del protocolo
        /// </summary>
        /// <returns></returns>
        public virtual string GetStationProtocol()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return "";
        }

        /// <summary>
        /// Obtiene el nombre del modelo en cadena de caracteres de la estación
        /// </summary>
        /// <returns></returns>
        public virtual string GetStationModel()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return "";
        }

        /// <summary>
        /// Obtiene el tipo de modelo de la estación ( TS, TC, AG, MH, TU, AD )
        /// </summary>
        /// <returns></returns>
        public virtual string GetStationModelType()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return "";
        }

        /// <summary>
        /// Obtiene el tipo de versión del modelo ( 12, 25, HC )
        /// </summary>
        /// <returns></returns>
        public virtual int GetStationModelVersion()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return 0;
        }

        /// <summary>
        /// Obtiene la versión de hardware de la estación
        /// </summary>
        /// <returns></returns>
        public virtual string GetStationHWversion()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return "";
        }

        /// <summary>
        /// Obtiene la versión de software de la estación
        /// </summary>
        /// <returns></returns>
        public virtual string GetStationSWversion()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return "";
        }

        /// <summary>
        /// Función que indica posibles errores a nivel de la estación de trabajo. 
        /// </summary>
        /// <returns></returns>
        public virtual StationError GetStationError()
        {
            //FunctionNotSypported
            return StationError.NO_ERROR;
        }

        /// <summary>
        /// Función para resetear los errores de la estación con el valor de SC_ERROR_AC_RESET
        /// </summary>
        public virtual void ResetStationError()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el estado actual en que se encuentra el transformador que alimenta la estación, indicado en grado Celsius. 
        /// El valor nunca será superior a 100 grados, en caso de sobrepasarlos la estación se apagara. 
        /// </summary>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetStationTransformerTemp()
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Función que devuelve la temperatura máxima alcanzada en el transformador que alimenta la estación, indicado en grado Celsius. 
        /// </summary>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetStationTransformerErrorTemp()
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Función que devuelve la temperatura máxima alcanzada en el MOS de potencia de la estación, indicado en grado Celsius. 
        /// </summary>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetStationMOSerrorTemp()
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Función que obtiene el log de la estación
        /// </summary>
        /// <returns></returns>
        public virtual string GetStationLog()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return "";
        }

        /// <summary>
        /// Función que obtiene el log de errores de la estación
        /// </summary>
        /// <returns></returns>
        public virtual string GetStationErrorLog()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return "";
        }

        /// <summary>
        /// Obtiene las herramientas que soporta la estación
        /// </summary>
        /// <returns></returns>
        public virtual CStationTools.GenericStationTools[] GetStationTools()
        {
            //FunctionNotSypported
            return new CStationTools.GenericStationTools[] { };
        }

        /// <summary>
        /// Obtiene el número de puertos
        /// </summary>
        public virtual int NumPorts
        {
            // The base getter throws, so every concrete station must override NumPorts before
            // CheckPortRange can be given a port count.
            get
            {
                //FunctionNotSypported
                ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
                return 0;
            }
        }

        /// <summary>
        /// Obtiene el nombre de la estación
        /// </summary>
        /// <returns></returns>
        public virtual string GetStationName()
        {
            // Unlike most members here, the name and the PIN getter return an empty string instead
            // of throwing.
            return "";
        }

        /// <summary>
        /// Establece el nombre de la estación
        /// </summary>
        /// <param name="stationName">Nombre a establecer (máx longitud MAX_LENGTH_DEVICENAME)</param>
        public virtual void SetStationName(string stationName)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Identificador de la estación
        /// </summary>
        public virtual string UUID
        {
            // TrySetUUID and CheckDataInitialized read this property. A subclass that does not
            // override it makes both of them throw.
            get
            {
                //FunctionNotSypported
                ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
                return "";
            }
        }

        /// <summary>
        /// Genera un nuevo UUID
        /// </summary>
        public virtual void SetNewStationUUID()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene el Pin de la estación 
        /// </summary>
        /// <returns></returns>
        public virtual string GetStationPIN()
        {
            return "";
        }

        /// <summary>
        /// Establece el Pin de la estación para anularlo 
        /// Antes de llamar a esta funcion para establecer el pin, activarlo
        /// SetStationPINEnabled(General.OnOff.ON)
        /// </summary>
        /// <param name="newPIN">Pin de tamaño 4</param>
        public virtual void SetStationPIN(string newPIN)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene si el pin de la estación esta activo o no
        /// </summary>
        /// <returns></returns>
        public virtual General.OnOff GetStationPINEnabled()
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Establece si el pin de la estación esta activo o no
        /// </summary>
        /// <param name="newPIN">Pin de tamaño 4</param>
        public virtual void SetStationPINEnabled(General.OnOff onoff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene la temperatura máxima permitida en la estación
        /// </summary>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetStationMaxTemp()
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Establece la temperatura máxima permitida en la estación
        /// </summary>
        /// <param name="temperature">Temperatura a establecer</param>
        public virtual void SetStationMaxTemp(EvsaTix.Units.CTemperature temperature)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene la temperatura mínima permitida en la estación
        /// </summary>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetStationMinTemp()
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Establece la temperatura mínima permitida en la estación
        /// </summary>
        /// <param name="temperature">Temperatura a establecer</param>
        public virtual void SetStationMinTemp(EvsaTix.Units.CTemperature temperature)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene el flujo máximo permitido en la estación
        /// </summary>
        /// <returns></returns>
        public virtual int GetStationMaxFlow()
        {
            //FunctionNotSypported
            return 0;
        }

        /// <summary>
        /// Establece el flujo máximo permitido en la estación
        /// </summary>
        /// <param name="flow">Flujo a establecer</param>
        public virtual void SetStationMaxFlow(int flow)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene el flujo máximo permitido en la estación
        /// </summary>
        /// <returns></returns>
        public virtual int GetStationMinFlow()
        {
            //FunctionNotSypported
            return 0;
        }

        /// <summary>
        /// Establece el flujo máximo permitido en la estación
        /// </summary>
        /// <param name="flow">Flujo a establecer</param>
        public virtual void SetStationMinFlow(int flow)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Establece el flujo máximo y flujo mínimo permitido en la estación en la misma trama.
        /// </summary>
        /// <param name="flowMax">Flujo a establecer máximo</param>
        public virtual void SetStationMaxMinFlow(int flowMax ,int flowMin)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene la temperatura máxima permitida en la estación para el sensor de Temperatura
        /// </summary>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetStationMaxExtTemp()
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Establece la temperatura máxima permitida en la estación para el sensor de Temperatura
        /// </summary>
        /// <param name="temperature">Temperatura a establecer</param>
        public virtual void SetStationMaxExtTemp(EvsaTix.Units.CTemperature temperature)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene la temperatura mínima permitida en la estación para el sensor de Temperatura
        /// </summary>
        /// <returns></returns>
        public virtual EvsaTix.Units.CTemperature GetStationMinExtTemp()
        {
            //FunctionNotSypported
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Establece la temperatura mínima permitida en la estación para el sensor de Temperatura
        /// </summary>
        /// <param name="temperature">Temperatura a establecer</param>
        public virtual void SetStationMinExtTemp(EvsaTix.Units.CTemperature temperature)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene las unidades de temperatura
        /// </summary>
        /// <returns>C/F/V</returns>
        public virtual EvsaTix.Units.CTemperature.TemperatureUnit GetStationTempUnits()
        {
            //FunctionNotSypported
            return EvsaTix.Units.CTemperature.TemperatureUnit.Celsius;
        }

        /// <summary>
        /// Establece las unidades de temperatura
        /// </summary>
        /// <param name="units">C/F/V</param>
        public virtual void SetStationTempUnits(EvsaTix.Units.CTemperature.TemperatureUnit units)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que activa el modo N2
        /// </summary>
        /// <param name="mode">ON / OFF</param>
        public virtual General.OnOff GetStationN2Mode()
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que activa el modo N2
        /// </summary>
        /// <param name="mode">ON / OFF</param>
        public virtual void SetStationN2Mode(General.OnOff mode)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene la ayuda de las herramientas
        /// </summary>
        /// <returns></returns>
        public virtual General.OnOff GetStationHelpText()
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Establece la ayuda de las herramientas a mostrar
        /// </summary>
        /// <param name="flow">Ayuda de las herramientas</param>
        public virtual void SetStationHelpText(General.OnOff help)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene la potencia máxima permitida en la estación
        /// </summary>
        /// <returns></returns>
        public virtual int GetStationMaxPower()
        {
            //FunctionNotSypported
            return 0;
        }

        /// <summary>
        /// Establece la potencia máxima permitida en la estación
        /// </summary>
        /// <param name="power">Potencia a establecer</param>
        public virtual void SetStationMaxPower(int powerLimit)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene la potencia mínima permitida en la estación
        /// </summary>
        /// <returns></returns>
        public virtual int GetStationMinPower()
        {
            //FunctionNotSypported
            return 0;
        }

        /// <summary>
        /// Establece la potencia mínima permitida en la estación
        /// </summary>
        /// <param name="power">Potencia a establecer</param>
        public virtual void SetStationMinPower(int power)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene el estado del beep
        /// </summary>
        /// <returns></returns>
        public virtual General.OnOff GetStationBeep()
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Establece el estado del beep
        /// </summary>
        /// <param name="flow">Beep</param>
        public virtual void SetStationBeep(General.OnOff beep)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Obtiene las unidades de distancia de la estación
        /// </summary>
        /// <returns></returns>
        public virtual EvsaTix.Units.CLength.LengthUnit GetStationLengthUnits()
        {
            //FunctionNotSypported
            return EvsaTix.Units.CLength.LengthUnit.Millimeter;
        }

        /// <summary>
        /// Establece las unidades de distancia de la estación
        /// </summary>
        /// <param name="power">Unidad de distancia</param>
        public virtual void SetStationLengthUnits(EvsaTix.Units.CLength.LengthUnit units)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el estado de la aspiración continua interna de la estación matriz.
        /// </summary>
        /// <returns></returns>
        public virtual General.OnOff GetContinuousSuction()
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que establece la aspiración continua interna de la estación matriz.
        /// </summary>
        /// <param name="suction"></param>
        public virtual void SetContinuousSuction(General.OnOff suction)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que establece el número de intakes en modo trabajo
        /// </summary>
        /// <param name="intakes"></param>
        public virtual void SetPortWorkIntakes(int intakes)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el tipo de mallado en que se encuentra la estación matriz.
        /// </summary>
        /// <returns></returns>
        public virtual TypeOfGround GetStationTypeOfGround()
        {
            //FunctionNotSypported
            return TypeOfGround.TD;
        }

        /// <summary>
        /// Función que establece el tipo de mallado en que se encuentra la estación matriz.
        /// </summary>
        public virtual void SetStationTypeOfGround(TypeOfGround ground)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones —> Stations —> General —> Programs
        /// <summary>
        /// Función que devuelve el programa seleccionado actualmente.
        /// </summary>
        /// <returns></returns>
        public virtual byte GetStationSelectedProgram()
        {
            //FunctionNotSypported
            return 0;
        }

        /// <summary>
        /// Función que devuelve los datos del programa indicado.
        /// </summary>
        /// <param name="nbrProgram"></param>
        /// <returns></returns>
        public virtual CProgramDispenserData GetStationProgram(byte nbrProgram)
        {
            //FunctionNotSypported
            return new CProgramDispenserData();
        }

        /// <summary>
        /// Función que establece los datos del programa indicado.
        /// </summary>
        /// <param name="nbrProgram"></param>
        /// <param name="program"></param>
        public virtual void SetStationProgram(byte nbrProgram, CProgramDispenserData program)
        {

            // Like the other setters, this throws unconditionally in the base class.
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función para borrar el contenido del número de programa indicado.
        /// </summary>
        /// <param name="nbrProgram"></param>
        public virtual void DeleteStationProgram(byte nbrProgram)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve la lista indicativa que forman los programas de trabajo que debe hacer cada
        /// Tool.  Cada posición del vector indica el programa del orden.
        /// </summary>
        /// <returns></returns>
        public virtual byte[] GetStationConcatenateProgramList()
        {
            //FunctionNotSypported
            return new byte[0];
        }

        /// <summary>
        /// Función que devuelve la lista indicativa que forman los programas de trabajo que debe hacer cada
        /// Tool.  Cada posición del vector indica el programa del orden.
        /// </summary>
        /// <param name="programs"></param>
        public virtual void SetStationConcatenateProgramList(byte[] programs)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones —> Stations —> Calibration
        /// <summary>
        /// Función que establece el modo Calibration en las estaciones.
        /// </summary>
        /// <param name="onOff"></param>
        public virtual void SetCalibrationMode(General.OnOff onOff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones —> Stations —> Tools Counters

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado conectada al puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolPluggedMinutes(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de mm con estaño que la tool ha usado al puerto indicado de la estación matriz en mm.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual long GetPortToolTinLength(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado calentándose por el puerto indicado de la estación matriz en minutos. Esto incluyelas salidas de los modos sleep y hibernation
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkMinutes(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado trabajando en modo potencia del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkPowerMinutes(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado trabajando en modo temperatura del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkTemperatureMinutes(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado trabajando en modo secuencial del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkProfileMinutes(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado en modo sleep del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolSleepMinutes(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado en modo hibernation del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolHibernationMinutes(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado en modo temperatura sin calentamiento del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolIdleMinutes(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado aspirando del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkIntakeMinutes(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado en el soporte aspirando del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolStandIntakeMinutes(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado cleanning en modo cleanning continuo del puerto indicado de la estación matriz en minutos
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolCleaningContinuousModeMinutes(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado cleanning en modo cleanning detection del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolCleaningDetectionModeMinutes(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve numero de veces que la cortina de las tools se ha abierto en el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortDoorOpenCycles(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de veces que la tool se ha calentado en modo trabajo por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkPowerCycles(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de veces que la tool se ha calentado en modo temperatura por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkTemperatureCycles(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de veces que la tool se ha calentado en modo secuencial por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkProfileCycles(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de veces que la tool ha estado en modo sleep por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolSleepCycles(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de veces que el motor del desoldador se ha activado por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolDesolderCycles(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de ciclos que la tool ha estado aspirando por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkCycles(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de veces que la tool se ha calentado en modo cleaning por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolSuctionCycles(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que setea a 0 los valores de los contadores de herramientas para todos los puertos. Nome tools tipo MH
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        internal virtual void ResetPortToolMinutesGlobalPorts()
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        #region Funciones —> Stations —> Tools Counters Partials

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado conectada al puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolPluggedMinutesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de mm con estaño que la tool ha usado al puerto indicado de la estación matriz en mm.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual long GetPortToolTinLengthPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado calentándose por el puerto indicado de la estación matriz en minutos. Esto incluyelas salidas de los modos sleep y hibernation
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkMinutesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado trabajando en modo potencia del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkPowerMinutesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado trabajando en modo temperatura del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkTemperatureMinutesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado trabajando en modo secuencial del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkProfileMinutesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado en modo sleep del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolSleepMinutesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado en modo hibernation del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolHibernationMinutesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado en modo temperatura sin calentamiento del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolIdleMinutesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado aspirando del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkIntakeMinutesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado en el soporte aspirando del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolStandIntakeMinutesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado cleanning en modo cleanning continuo del puerto indicado de la estación matriz en minutos
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolCleaningContinuousModeMinutesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el tiempo que la tool ha estado cleanning en modo cleanning detection del puerto indicado de la estación matriz en minutos.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolCleaningDetectionModeMinutesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve numero de veces que la cortina de las tools se ha abierto en el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortDoorOpenCyclesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de veces que la tool se ha calentado en modo trabajo por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkPowerCyclesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de veces que la tool se ha calentado en modo temperatura por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkTemperatureCyclesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de veces que la tool se ha calentado en modo secuencial por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkProfileCyclesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de veces que la tool ha estado en modo sleep por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolSleepCyclesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de veces que el motor del desoldador se ha activado por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolDesolderCyclesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de ciclos que la tool ha estado aspirando por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolWorkCyclesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que devuelve el numero de veces que la tool se ha calentado en modo cleaning por el puerto indicado de la estación matriz.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual int GetPortToolSuctionCyclesPartial(Port port)
        {
            //FunctionNotSupported
            return 0;
        }

        /// <summary>
        /// Función que setea a 0 los valores de los contadores de herramientas para todos los puertos. Nome tools tipo MH
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual void ResetStationCountersPartial(Port port)
        {
            //FunctionNotSupported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        #endregion

        #endregion

        #region Funciones —> Stations —> QST
        /// <summary>
        /// Función que activa el QST en la estación de soldadura
        /// </summary>
        /// <param name="onOff"></param>
        internal virtual General.OnOff GetQSTActivate()
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que devuelve un valor (On/Off) para la activación del QST.
        /// </summary>
        /// <returns></returns>
        internal virtual General.OnOff GetQSTStatus()
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que establece un valor (On/Off) para la activación del QST.
        /// </summary>
        /// <param name="onOff"></param>
        internal virtual void SetQSTStatus(General.OnOff onOff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones —> Stations —> Assistant
        /// <summary>
        /// Función que devuelve un valor (On/Off) para la activación del ASSISTANT.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public virtual General.OnOff GetAssistantStatus(Port port)
        {
            //FunctionNotSypported
            return General.OnOff.OFF;
        }

        /// <summary>
        /// Función que establece un valor (On/Off) para la activación del ASSISTANT.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="onOff"></param>
        public virtual void SetAssistantStatus(Port port, General.OnOff onOff)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el umbral seleccionado para que la herramienta indique visualmente un WARNING.
        /// </summary>
        public virtual int GetAssistantWarningThreshold(Port port)
        {
            //FunctionNotSypported
            return 0;
        }

        /// <summary>
        /// Función que establece un umbral para que la herramienta indique visualmente un WARNING.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="onOff"></param>
        public virtual void SetAssistantWarningThreshold(Port port, int threshold)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que devuelve el umbral seleccionado para que la herramienta indique visualmente un ERROR.
        /// </summary>
        public virtual int GetAssistantErrorThreshold(Port port)
        {
            //FunctionNotSypported
            return 0;
        }

        /// <summary>
        /// Función que establece un umbral para que la herramienta indique visualmente un ERROR.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="onOff"></param>
        public virtual void SetAssistantErrorThreshold(Port port, int threshold)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones —> Stations —> Soldering Reference 

        /// <summary>
        /// The reference and profile list getters return a new empty list when unsupported, so
        /// callers can iterate without a null check.
        /// </summary>
        public virtual List<ReferenceSolderingData> GetReferenceSolderingList()
        {
            return new List<ReferenceSolderingData>();
        }
        public virtual string GetSelectedReferenceSoldering(Port port)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return "";
        }
        public virtual void SetSelectedReferenceSoldering(Port port, string name)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        public virtual bool SetReferenceSoldering(ReferenceSolderingData data)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return false;
        }
        public virtual void DeleteReferenceSoldering(string name)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public virtual SolderingResult GetSolderingResult(Port port)
        {
            return new SolderingResult();
        }

        public virtual byte[] GenerateReferenceSoldering(Port port)
        {
            return new byte[0];
        }

        #endregion

        #region Funciones —> Stations —> Profile
        public virtual List<CProfileData> GetProfileList()
        {
            return new List<CProfileData>();
        }
        /// <summary>
        /// Retorna el perfil actual del puerto indicado
        /// </summary>
        /// <returns></returns>
        public virtual string GetSelectedProfile(Port port)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return "";
        }

        /// <summary>
        /// Retorna el perfil actual del puerto indicado
        /// </summary>
        public virtual void SetSelectedProfile(string fileName, Port port)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public virtual bool SetProfile(CProfileData profile)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return false;
        }

        public virtual void DeleteProfile(string profileName)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public virtual void SyncProfiles()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public virtual bool SyncFinishedProfiles()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return false;
        }
        #endregion

        #region Funciones —> Stations —> Internet

        /// <summary>
        /// Función que retorna la configuración de red de la estación
        /// </summary>
        /// <param name="ethernetData">Obtiene los datos de la configuración ethernet</param>
        internal virtual CEthernet GetEthernetConfiguration()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return new CEthernet();
        }

        /// <summary>
        /// Función que establece la configuración de red de la estación
        /// </summary>
        /// <param name="ethernetData">Establece los datos de la configuración ethernet</param>
        internal virtual void SetEthernetConfiguration(CEthernet ethernetData)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que obtiene la configuración de la conexión WIFI de la estación
        /// </summary>
        /// <param name="robotData">Obtiene los datos de la configuración del robot</param>
        internal virtual CRobotData GetRobotConfiguration()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return new CRobotData();
        }

        /// <summary>
        /// Función que establece la configuración de la conexión WIFI de la estación
        /// </summary>
        /// <param name="robotData">Establece los datos de la configuración del robot</param>
        internal virtual void SetRobotConfiguration(CRobotData robotData)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que obtiene el estado del robot connectado a la estacion, activado o no
        /// </summary>
        public virtual General.OnOff GetRobotStatus()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return General.OnOff.OFF;
        }
        #endregion

        #region Funciones —> Peripherals

        /// <summary>
        /// Obtiene una lista de perifericos
        /// </summary>
        /// <returns>Una lista de perifericos disponibles</returns>
		public virtual List<CPeripheralData> GetPeripheralList()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return new List<CPeripheralData>();
        }

        /// <summary>
        /// Función que devuelve las caracteristicas de un periferico
        /// </summary>
        /// <param name="peripheralID">Id del periferico</param>
        public virtual void SetPeripheralConfiguration(int peripheralID, CPeripheralData peripheralData)
		{
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion

        #region Funciones —> Stations —> Features
        /// <summary>
        /// Obtiene las funcionalidades soportadas por el modelo de esta estación
        /// </summary>
        /// <returns></returns>
		public virtual CFeatures GetStationFeatures()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return new CFeatures();
        }

        /// <summary>
        /// Devuelve la temperatura máxima de las herramientas del modelo de la estación.
        /// </summary>
        public virtual EvsaTix.Units.CTemperature Features_MaxTemp()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Devuelve la temperatura minima de las herramientas del modelo de la estación.
        /// </summary>
        public virtual EvsaTix.Units.CTemperature Features_MinTemp()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return new EvsaTix.Units.CTemperature(0);
        }

        /// <summary>
        /// Devuelve la potencia máxima limite (para trabajar en modo rele) de las herramientas del modelo de la estación.
        /// </summary>
        public virtual int Features_MaxPowerLimit()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return 0;
        }

        /// <summary>
        /// Verifica cuantos niveles de temperatura hay en un modelo de estación. El valor a devolver sera en función de si
        /// esta activado el modo "With status" en la estación establecido desde el software de PC.
        /// True -> 3 niveles; False -> Sólo un nivel
        /// </summary>
        /// <returns></returns>
        public virtual bool Features_TempLevelsWithStatus()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return false;
        }

        /// <summary>
        /// Función que devuelve si la estación tiene actualización de software, o tiene que ir actualizanda mediante el bootloader
        /// </summary>
        public virtual bool Features_FirmwareUpdate
        {
            // Both the getter and the setter throw in the base class.
            get
            {
                //FunctionNotSypported
                ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            set
            {
                //FunctionNotSypported
                ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion

        #region Funciones protegidas de control
        /// <summary>
        /// Comprueba si un nombre es valido
        /// </summary>
        /// <param name="name">Nombre del dispositivo</param>
        protected void CheckStationName(string name)
        {
            // Characters are validated first, then length. A name of 16 characters is accepted; 17
            // throws.
            CheckValidName(name);

            if (name.Length > MAX_LENGTH_DEVICENAME)
                ThrowExceptionInvalidName();
        }

        /// <summary>
        /// Comprueba si un nombre de perfil es valido
        /// </summary>
        /// <param name="name">Nombre del perfil</param>
        protected void CheckProfileName(string name)
        {
            // Profile names have the same character rules, but the length limit is 12, stricter
            // than station names. For example, a 13-character profile name throws even though it
            // would be a valid station name.
            CheckValidName(name);

            if (name.Length > MAX_LENGTH_PROFILE_NAME)
                ThrowExceptionInvalidName();
        }

        /// <summary>
        /// Comprueba si un nombre es valido
        /// </summary>
        /// <param name="name">Nombre del dispositivo</param>
        private void CheckValidName(string name)
        {
            // Only these characters are allowed: space, digits, upper-case A to Z and the listed
            // punctuation. Anything else, including accented letters, makes the name invalid.
            string validCharacters = " 0123456789QWERTYUIOPASDFGHJKLMNBVCXZ'!?$%&@-=,.;()[]";
            for (int index = 0; index < name.Length; index++)
            {
                // Each character is upper-cased before the lookup, so lower-case letters are
                // accepted. For example, "ab-1" passes and "a_b" throws. An empty name has no
                // characters to check and passes.
                string c = name.Substring(index, 1).ToUpper();
                if (!validCharacters.Contains(c))
                    ThrowExceptionInvalidName();
            }
        }

        /// <summary>
        /// Comprueba la si la cola existe, si no es asi lanza una excepción
        /// </summary>
        /// <param name="queueID">Id de la cola</param>
        protected void CheckContinuousModeQueue(uint queueID)
        {
            // If the id is not in the station's continuous-mode queue list, this throws. It relies
            // on _continuousModeQueueList having been created, which the constructor skips when
            // connection data is null.
            if (!_continuousModeQueueList.ContainsQueue(queueID))
                ThrowExceptionNonExistentQueue();
        }

        /// <summary>
        /// Lista de transacciones terminadas
        /// </summary>
        private readonly List<uint> _endedTransactions = new List<uint>();

        /// <summary>
        /// Añade transacciones terminadas a la lista
        /// </summary>
        /// <param name="transactionID"></param>
        /// <returns></returns>
        public void AddEndedTransaction(uint transactionID)
        {
            // Only the 20 most recent finished ids are kept. When a 21st arrives, the oldest is
            // removed first in, first out. A waiter whose id has already been pushed out will
            // never see it as finished. Duplicate ids are stored again, and each copy takes a
            // slot.
            _endedTransactions.Add(transactionID);
            // The check runs after each single Add, so the list grows to at most 21 and then drops
            // back to 20.
            if (_endedTransactions.Count > MAX_ENDED_TRANSACTIONS)
                _endedTransactions.RemoveAt(0);
        }

        /// <summary>
        /// Establece la transaccion a ejecutar
        /// </summary>
        /// <returns></returns>
        public virtual uint SetTransaction()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return 0;
        }

        /// <summary>
        /// Retorna si una transacción ha terminado
        /// </summary>
        /// <param name="transactionID"></param>
        public bool QueryEndedTransaction(uint transactionID)
        {
            // This is a linear search over at most 20 entries.
            return _endedTransactions.Contains(transactionID);
        }

        /// <summary>
        /// Espera hasta que se ejecute la transacción
        /// </summary>
        /// <param name="transactionID">identificador de la transacción</param>
        protected void WaitQueryTransaction(uint transactionID)
        {
            // The wait allows at most 250 checks with a 10 ms pause after each, about 2.5 s in
            // total. When time runs out the loop just ends without an error, so the caller cannot
            // tell a finished transaction from a timed-out one.
            int retriesCheckQueryTransaction = MAX_RETRIES_CHECK_TRANSACTIONS;

            while (retriesCheckQueryTransaction > 0)
            {
                // A transaction counts as finished only once AddEndedTransaction has recorded its
                // id.
                if (QueryEndedTransaction(transactionID))
                    break;

                retriesCheckQueryTransaction--;
                Thread.Sleep(TIME_RETRY_CHECK_TRANSACTIONS);
            }
        }

        /// <summary>
        /// Retorna la conexión a la estación
        /// </summary>
        /// <returns>USB / ETH / SER / ""</returns>
        public string GetStationConnectionType()
        {
            // With no communication object this returns an empty string instead of throwing.
            if (_station_Com == null)
                return "";

            // The text comes from the transport, and the documented values are USB, ETH, SER or
            // "".
            return _station_Com.COMType();
        }

        /// <summary>
        /// Actualiza el firmware de un micro de la estación
        /// </summary>
        /// <param name="softwareVersion">Version del micro</param>
        /// <param name="model">Modelo de la estación</param>
        /// <param name="firmware">Firmware a cargar</param>
        public virtual void UpdateMicrosFirmware(string softwareVersion, string model, byte[] firmware)
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Función que comprueba si la estacion está actualzando o no
        /// </summary>
        /// <returns></returns>
        public virtual bool IsUpdating()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return false;
        }

        /// <summary>
        /// Función que obtiene el porcentaje de actualización de la estación
        /// </summary>
        /// <returns></returns>
        public virtual int GetUpdaterPogress()
        {
            //FunctionNotSypported
            ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
            return 0;
        }

        /// <summary>
        /// Comprueba que la herramienta este soportada
        /// </summary>
        /// <param name="tool"></param>
        protected void CheckToolSupported(CStationTools.GenericStationTools tool)
        {
            // This throws the tool-not-supported exception when the tool is absent from the
            // station's configured list.
            if (GetToolIndex(tool) == -1)
                ThrowExceptionToolNotSupported();
        }

        /// <summary>
        /// Obtiene el índice de la herramienta, -1 si no está soportada
        /// </summary>
        /// <param name="tool"></param>
        protected int GetToolIndex(CStationTools.GenericStationTools tool)
        {
            // Supported tools are read from port 0 only. ConfigurePorts gives every port the same
            // tool list in the same order, so the index is valid for any port. This needs at least
            // one port; with an empty _portData the indexing of element 0 fails.
            for (int i = 0; i < _portData[0].ToolSettings.Length; i++)
            {
                if (_portData[0].ToolSettings[i].Tool == tool)
                    return i;
            }
            // Callers use -1 to mean "not supported". CheckToolSupported turns it into the
            // tool-not-supported exception.
            return -1;
        }

        /// <summary>
        /// Comprueba que el puerto está dentro del rango
        /// </summary>
        /// <param name="port">Puerto</param>
        /// <param name="numPorts">Número de puertos</param>
        protected void CheckPortRange(Port port, int numPorts)
        {
            // The port is valid only in the range 0 to numPorts - 1. For example, with numPorts =
            // 2, ports 0 and 1 pass and 2 throws. The cast also rejects negative enum values.
            if ((int)port >= numPorts || (int)port < 0)
                ThrowExceptionPortRange();
        }

        /// <summary>
        /// Comprueba si la funcionalidad está soportada por esta estación
        /// </summary>
        /// <param name="feature">Funcionalidad a comprobar</param>
        protected void CheckFeature(bool feature)
        {
            // The name passed on here is always "CheckFeature", not the caller's name. It makes no
            // difference, because the thrower does not use it.
            if (!feature)
                ThrowExceptionFunctionNotSupported(System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Comprueba que los niveles están configurados correctamente
        /// </summary>
        /// <param name="levels">Niveles</param>
        protected void CheckTempLevelsSetting(TempLevelsData levels)
        {
            bool levelError = false;
            bool anyLevelEnabled = false;
            // The levels are checked only when levels mode is ON. With levels OFF, the settings
            // are left untouched.
            if (levels.LevelsOnOff == General.OnOff.ON)
            {
                // Se mira si se ha seleccionado un nivel y si está habilitado
                switch (levels.LevelsTempSelect)
                {
                    case ToolTemperatureLevels.FIX_LEVEL1:
                        // A level counts as unusable if its UTI is 65535 or it is switched off.
                        // The single | evaluates both sides, which is harmless here because
                        // neither side has side effects.
                        levelError = levels.LevelsTemp[0].UTI == 65535 | levels.LevelsTempOnOff[0] == General.OnOff.OFF;
                        break;
                    case ToolTemperatureLevels.FIX_LEVEL2:
                        levelError = levels.LevelsTemp[1].UTI == 65535 | levels.LevelsTempOnOff[1] == General.OnOff.OFF;
                        break;
                    case ToolTemperatureLevels.FIX_LEVEL3:
                        levelError = levels.LevelsTemp[2].UTI == 65535 | levels.LevelsTempOnOff[2] == General.OnOff.OFF;
                        break;
                    case ToolTemperatureLevels.NO_LEVELS:
                        // With levels ON, having no level selected is treated as an error, so a
                        // replacement level is chosen below.
                        levelError = true;
                        break;
                }

                if (levelError)
                {
                    // Se cambia el nivel si es posible
                    if (levels.LevelsTemp[0].UTI != 65535 & levels.LevelsTempOnOff[0] == General.OnOff.ON)
                    {
                        levels.LevelsTempSelect = ToolTemperatureLevels.FIX_LEVEL1;
                        anyLevelEnabled = true;
                    }
                    else if (levels.LevelsTemp[1].UTI != 65535 & levels.LevelsTempOnOff[1] == General.OnOff.ON)
                    {
                        levels.LevelsTempSelect = ToolTemperatureLevels.FIX_LEVEL2;
                        anyLevelEnabled = true;
                    }
                    else if (levels.LevelsTemp[2].UTI != 65535 & levels.LevelsTempOnOff[2] == General.OnOff.ON)
                    {
                        levels.LevelsTempSelect = ToolTemperatureLevels.FIX_LEVEL3;
                        anyLevelEnabled = true;
                    }

                    // Si ninguno está habilitado, se habilita el primero con temperatura o uno por defecto
                    if (!anyLevelEnabled)
                    {
                        if (levels.LevelsTemp[0].UTI != 65535)
                        {
                            levels.LevelsTempSelect = ToolTemperatureLevels.FIX_LEVEL1;
                            levels.LevelsTempOnOff[0] = General.OnOff.ON;
                        }
                        else if (levels.LevelsTemp[1].UTI != 65535)
                        {
                            levels.LevelsTempSelect = ToolTemperatureLevels.FIX_LEVEL2;
                            levels.LevelsTempOnOff[1] = General.OnOff.ON;
                        }
                        else if (levels.LevelsTemp[2].UTI != 65535)
                        {
                            levels.LevelsTempSelect = ToolTemperatureLevels.FIX_LEVEL3;
                            levels.LevelsTempOnOff[2] = General.OnOff.ON;
                        }
                        else
                        {
                            // If all three levels are unusable, level 1 is switched on, selected
                            // and given UTI 3150. After this method, levels mode ON always ends
                            // with a selected level that is switched on.
                            levels.LevelsTempSelect = ToolTemperatureLevels.FIX_LEVEL1;
                            levels.LevelsTemp[0].UTI = 3150;
                            levels.LevelsTempOnOff[0] = General.OnOff.ON;
                        }
                    }
                }
            }
        }
        #endregion

        #region Funciones protegidas de Excepciones
        /// <summary>
        /// Función que genera excepción por error de puerto fuera de rango
        /// </summary>
        protected void ThrowExceptionPortRange()
        {
            // Every range and validation failure in this class is raised as a plain
            // System.Exception whose message is one of the public text fields above. Callers can
            // only tell the failures apart by message text, so editing those strings changes what
            // callers see.
            throw new Exception(EXCEPTION_PORT_RANGE);
        }

        /// <summary>
        /// Función que genera excepción por error de temperatura fuera de rango
        /// </summary>
        protected void ThrowExceptionTemperatureRange()
        {
            throw new Exception(EXCEPTION_TEMPERATURE_RANGE);
        }

        /// <summary>
        /// Función que genera excepción por error de power fuera de rango
        /// </summary>
        protected void ThrowExceptionPowerRange()
        {
            throw new Exception(EXCEPTION_POWER_RANGE);
        }

        /// <summary>
        /// Función que genera excepción por error de flow fuera de rango
        /// </summary>
        protected void ThrowExceptionFlowRange()
        {
            throw new Exception(EXCEPTION_FLOW_RANGE);
        }

        /// <summary>
        /// Función que genera excepción por error de time fuera de rango
        /// </summary>
        protected void ThrowExceptionTimeRange()
        {
            throw new Exception(EXCEPTION_TIME_RANGE);
        }

        /// <summary>
        /// Función que genera excepción por error de programa fuera de rango
        /// </summary>
        protected void ThrowExceptionProgramRange()
        {
            throw new Exception(EXCEPTION_PROGRAM_RANGE);
        }

        /// <summary>
        /// Función que genera excepción por error de función no soportada por la estación
        /// </summary>
        protected void ThrowExceptionFunctionNotSupported(string methodName)
        {
            // The methodName argument is ignored. Every unsupported operation throws the same
            // EXCEPTION_FUNCTION_NOT_SUPPORTED text, whichever method called it.
            throw new Exception(EXCEPTION_FUNCTION_NOT_SUPPORTED);
        }

        /// <summary>
        /// Función que genera excepción por error de Tool Id erroneo
        /// </summary>
        protected void ThrowExceptionToolNotSupported()
        {
            throw new Exception(EXCEPTION_TOOL_NOT_SUPPORTED);
        }

        /// <summary>
        /// Función que genera excepción por error de Peripheral id incorrecto
        /// </summary>
        protected void ThrowExceptionPeripheralNotFound()
        {
            throw new Exception(EXCEPTION_PERIPHERAL_NOT_FOUND);
        }

        /// <summary>
        /// Función que genera excepción por error de nombre inválido
        /// </summary>
        protected void ThrowExceptionInvalidName()
        {
            throw new Exception(EXCEPTION_INVALID_NAME);
        }

        /// <summary>
        /// Función que genera excepción por error de cola no existente
        /// </summary>
        protected void ThrowExceptionNonExistentQueue()
        {
            throw new Exception(EXCEPTION_NON_EXISTENT_QUEUE);
        }

        #endregion
    }
}
