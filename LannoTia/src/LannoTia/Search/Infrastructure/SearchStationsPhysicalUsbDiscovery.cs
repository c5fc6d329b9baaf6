/*
 * Probes one serial port for a station and reports it through NewConnection. Initialize stores the
 * port, configuration and boot flag, then runs the state machine on the calling thread until it
 * reaches StopSearch, so each call blocks its task for the whole probe. Each pass under _lock
 * either opens the port (trying a boot link first in boot mode) or treats a still-pending
 * handshake state as a timeout. The data handler parses replies under the same lock. Timeouts
 * while waiting for the first header are retried up to three times, while timeouts on later steps
 * end the probe at once.
 */
using System;
using LannoTia.IO.Ports;
using LannoTia.Shared.SerialPorts.Domain;
using LannoTia.Stations.Application.Communication;
using LannoTia.Stations.Application.Stations;
using LannoTia.Search.Domain;
using LannoTia.Shared.SerialPorts.Infrastructure.Repositories;
using LannoTia.Shared.SerialPorts.Application;

namespace LannoTia.Search.Infrastructure
{
    internal class SearchStationsPhysicalUsbDiscovery : SearchStationsPhysical
    {
        /// <summary>
        /// Pause between state machine passes; a state still pending after one pause counts as a
        /// timeout.
        /// </summary>
        private const int MS_WAIT_STATION_RESPONSE = 200;

        private const int MAX_REINTENTOS_SOBRE_PUERTO_SOLICITADO = 3; //Nº máximo que interroga a un puerto COM concreto

        internal delegate void NewConnectionEventHandler(ConnectionConfiguration connectionData);
        internal event NewConnectionEventHandler NewConnection;
        private string _portSearch;
        /// <summary>
        /// Starts at zero for each instance, and every probe uses a new instance, so each probe
        /// gets its own retry budget.
        /// </summary>
        private int _iReintentosSobrePuertoSolicitado;
        private SerialPortConfig _portConfig;
        protected bool _searchBootMode;

        /// <summary>
        /// Open port under test; set to null once handed off in RaiseNewConnection, so the null
        /// checks in CloseConnection then leave it alone.
        /// </summary>
        private MILEVIASerialPort _serialPort;

        #region Locked
        protected object _lock = new object();
        #endregion

        public void Initialize(string Port, SerialPortConfig serialPortConfig, bool searchBootMode)
        {
            _portSearch = Port;
            _portConfig = serialPortConfig;
            _searchBootMode = searchBootMode;
            SearchProcess();
        }

        private void SearchProcess()
        {
            //Creamos un puerto serie con la configuración general de la aplicación
            bool isDead = false;
            // Setting Search before the loop makes the first pass open the port.
            _statusConnect = StatusConnect.Search;
            while (!isDead)
            {
                lock (_lock)
                {
                    switch (_statusConnect)
                    {
                        case StatusConnect.StopSearch:
                            isDead = true;
                            break;
                        case StatusConnect.Search:
                            SerialPort _serialPortInt = new SerialPort();
                            _serialPortInt.PortName = _portSearch;

                            //Comprobamos que el puerto no esté abierto ya por nosotros
                            if (SerialsPortsOpenedRepository.Instance.IsOpen(_portSearch))
                            {
                                _statusConnect = StatusConnect.StopSearch;
                                break;
                            }

                            bool bBootLink = false;

                            // In boot mode a boot link is tried on the raw port first; the normal
                            // handshake runs only if that fails.
                            if (_searchBootMode)
                            {
                                // Comprobamos si el firmware actual solicitado sobre el puerto da respuesta de 
                                // algún tipo de boot ó fw normal respondiendo tal y como se espera.
                                string _softcodeExtended = "";
                                string _softcode = "";
                                if (StationBootCom.LinkToBoot(_serialPortInt, ref _softcodeExtended, ref _softcode))
                                {
                                    bBootLink = true;
                                    // After a boot link the port goes straight to the subscriber
                                    // and the probe ends without the normal handshake.
                                    RaiseNewConnectionBootMode(_softcodeExtended, _softcode, _serialPortInt);
                                    _statusConnect = StatusConnect.StopSearch; //Cierra
                                }
                                else
                                {
                                    // The port used by the failed boot attempt is released and
                                    // replaced by a fresh one with the same name, so the normal
                                    // handshake starts from an unopened port.
                                    SerialPortConfigurator.Dispose(_serialPortInt);
                                    _serialPortInt = new SerialPort();
                                    _serialPortInt.PortName = _portSearch;
                                }
                            }

                            if (!bBootLink)
                            {
                                _serialPort = new MILEVIASerialPort(_serialPortInt);
                                // The handler is subscribed before the port is opened, so replies
                                // that arrive right after Open reach the parser.
                                _serialPort.DataReceived += SerialPort_Int_DataReceived;
                                SerialPortConfigurator.OpenPort(_serialPort._serialPort, _portConfig);

                                _serialPort.Open();


                                //Si se ha podido abrir el puerto...
                                _statusConnect = StatusConnect.WaitNAKorHS;
                                // The protocol starts undefined on every attempt, including
                                // retries.
                                _conection_FrameProtocol = Station.Protocol.Protocol_undefined;
                            }
                            break;
                        // Still waiting for the first header 200 ms later, so the port is closed.
                        // With a non-empty port name, timeouts at counter 0, 1 and 2 go through
                        // RetryHS, which raises it to 1, 2 and 3; the fourth timeout sees 3 and
                        // stops, so the port gets four handshake attempts.
                        case StatusConnect.WaitNAKorHS:
                        case StatusConnect.WaitACKofHS:

                            //Estaba a la escucha esperando una cabecera de control pero el equipo no ha respondido
                            _statusConnect = StatusConnect.StopSearch;
                            CloseConnection();
                            if (_portSearch != "")
                            {
                                //En caso de buscar de todos los puertos, no realizamos reintentos sobre puerto seleccionado
                                if (_iReintentosSobrePuertoSolicitado >= MAX_REINTENTOS_SOBRE_PUERTO_SOLICITADO)
                                {
                                    //Se terminó la búsqueda de lo contrario se arranca una nueva búsqueda
                                    _statusConnect = StatusConnect.StopSearch;
                                    break;
                                }
                                _statusConnect = StatusConnect.RetryHS;
                            }
                            break;
                        case StatusConnect.RetryHS:
                            // RetryHS goes back to Search, so the next pass reopens the port and
                            // starts the handshake again.
                            _iReintentosSobrePuertoSolicitado++;
                            _statusConnect = StatusConnect.Search;
                            break;
                        // Timeouts after the first header are not retried: the port is closed and
                        // the probe ends.
                        case StatusConnect.WaitACK:
                        case StatusConnect.WaitNum:
                        case StatusConnect.WaitFW:

                            //Estaba a la escucha esperando un paquete de datos que no ha llegado
                            _statusConnect = StatusConnect.StopSearch;
                            CloseConnection();
                            break;
                    }
                }
                System.Threading.Thread.Sleep(MS_WAIT_STATION_RESPONSE);
            }
        }

        /// <summary>
        /// Write errors are swallowed; the unchanged state lets the next pass treat the step as a
        /// timeout.
        /// </summary>
        protected override void SendBytes(byte[] _bytes)
        {
            try
            {
                _serialPort.Write(_bytes);
            }
            catch (Exception)
            {
            }
        }

        protected override byte[] ReadBytes(int numBytes = 0)
        {
            byte[] _bytes = null;
            if (numBytes < 1)
            {
                // With no count given, 512 bytes are requested.
                _bytes = _serialPort.ReadBytes(512);
            }
            else
            {
                _bytes = _serialPort.ReadBytes(numBytes);
            }
            return _bytes;
        }

        private void SerialPort_Int_DataReceived()
        {
            // Shares _lock with SearchProcess, so parsing and the loop's state changes never
            // interleave.
            lock (_lock)
            {
                ParseDataReceived();
            }
        }

        protected override void CloseConnection()
        {
            // Each step tolerates a null port, which is the case after a handoff in
            // RaiseNewConnection.
            if (_serialPort != null)
                _serialPort.DataReceived -= SerialPort_Int_DataReceived;
            string eliminarElemento = string.Empty;
            try
            {
                eliminarElemento = _serialPort?.PortName ?? string.Empty;
                _serialPort?.Dispose();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Removal runs in finally, so the name is unregistered even if Dispose throws.
                SerialsPortsOpenedRepository.Instance.Remove(eliminarElemento);
            }
        }

        protected override void RaiseNewConnection(Station.Protocol commandProtocol, string sStationModel, string SoftwareVersion, string HardwareVersion, bool bootMode)
        {

            ConnectionConfiguration _conectionConfiguration = new ConnectionConfiguration()
            {
                Mode = SearchMode.USB,
                pSerialPort = _serialPort,
                PCNumDevice = _pcNumDevice,
                StationNumDevice = _stationNumDevice,
                FrameProtocol = _conection_FrameProtocol,
                CommandProtocol = commandProtocol,
                StationModel = sStationModel,
                SoftwareVersion = SoftwareVersion,
                HardwareVersion = HardwareVersion,
                BootMode = bootMode || _searchBootMode,
            };

            // Detaching and nulling the port passes it to the subscriber, so a later
            // CloseConnection disposes nothing.
            _serialPort.DataReceived -= SerialPort_Int_DataReceived;
            _serialPort = null;

            NewConnection?.Invoke(_conectionConfiguration);
        }

        /// <summary>
        /// Fills only the fields the boot link provides: PCNumDevice, StationNumDevice,
        /// FrameProtocol and StationModel keep their defaults, and CommandProtocol is fixed to
        /// Protocol_01.
        /// </summary>
        protected void RaiseNewConnectionBootMode(string SoftwareVersion, string HardwareVersion, SerialPort newSerialPort)
        {

            //...Estación detectada...
            ConnectionConfiguration _conectionConfiguration = new ConnectionConfiguration()
            {
                Mode = SearchMode.USB,
                pSerialPort = new MILEVIASerialPort(newSerialPort),
                CommandProtocol = Station.Protocol.Protocol_01,
                SoftwareVersion = SoftwareVersion,
                HardwareVersion = HardwareVersion,
                BootMode = true,
            };

            NewConnection?.Invoke(_conectionConfiguration);
        }

    }
}
