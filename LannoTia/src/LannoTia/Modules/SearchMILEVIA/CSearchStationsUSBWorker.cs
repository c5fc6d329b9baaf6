/*
 * Probes one serial port for a station and reports a link through NewConnection. Initialize stores
 * the settings and runs SearchProcess on the calling thread. SearchProcess is a loop that advances
 * m_StatusConnect while holding m_LockParseDataReceived, then sleeps 300 ms. The port's
 * DataReceived handler takes the same lock to parse replies, so each sleep is the window in which
 * a reply can move the state on. The loop exits only once the state becomes StopSearch. The port
 * then ends up either handed over in CConnectionData or closed.
 */
using LannoTia.Helpers.IO;
using LannoTia.IO.Ports;
using LannoTia.Modules.CommunicationMILEVIA.Messages;
using LannoTia.Modules.CommunicationMILEVIA.Packer.Decoder;
using LannoTia.Modules.CommunicationMILEVIA.Packer.Encoder;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using EvsaTix.Station;
using StationsMILEVIA;
using System;
using System.Collections.Generic;
using System.Threading;

namespace LannoTia.Modules.SearchMILEVIA {
    /// <summary>
    /// CLASE SEARCH STATION POR PUERTO DE ESTACIÓN USB
    /// </summary>
    ///
    internal class CSearchStationsUSBWorker : CSearchStations {

        #region ENUM & CONST

        private const int MS_WAIT_STATION_RESPONSE = 300;                       // milisegundos de espera a la respuesta de la estación
        /// <summary>
        /// Limits the retries of the waiting period; retries apply only when a port name was given.
        /// </summary>
        private const int MAX_REINTENTOS_SOBRE_PUERTO_SOLICITADO = 3;           // numero de reintentos por puerto solicitado

        #endregion ENUM & CONST

        #region LANNOTIA PUBLIC EVENT

        internal delegate void NewConnectionEventHandler(CConnectionData connectionData);

        internal event NewConnectionEventHandler NewConnection;

        #endregion LANNOTIA PUBLIC EVENT

        #region STATION PRIVATE PROPERTIES

        /// <summary>
        /// An empty name means a non-selective search, which gets no retries.
        /// </summary>
        private string m_PortSearch;
        private int m_iReintentosSobrePuertoSolicitado;
        private SerialPortConfig m_PortConfig;
        private bool m_StartHandshake;
        protected bool m_searchBootMode;
        /// <summary>
        /// Shared by the search loop and SerialPort_Int_DataReceived so that state changes and
        /// reply parsing never interleave.
        /// </summary>
        protected object m_LockParseDataReceived = new object();
        #endregion

        private MILEVIASerialPort m_SerialPort;

        #region INITIALIZE

        public void Initialize(string Port, SerialPortConfig serialPortConfig, bool bStartHandshake, bool searchBootMode) {

            m_PortSearch = Port;
            m_PortConfig = serialPortConfig;
            m_StartHandshake = bStartHandshake;
            m_searchBootMode = searchBootMode;

            // Blocks until the search ends, with at least one 300 ms sleep per state step.
            SearchProcess();

        }

        #endregion INITIALIZE

        #region SEARCH PROCESS

        // ==============================
        //  AUTOMATA DEL PROCESO SEARCH
        // ==============================

        private void SearchProcess() {

            bool m_Exit = false;

            m_StatusConnect = StatusConnect.Search;
            while (!m_Exit) {

                lock (m_LockParseDataReceived) {

                    switch (m_StatusConnect) {

                        case StatusConnect.StopSearch:

                            m_Exit = true;
                            break;

                        case StatusConnect.Search:
                            SerialPort serialPort = new SerialPort();
                            serialPort.PortName = m_PortSearch;

                            // Puerto abierto, no se procesa
                            if (SerialsPortsOpened.Instance.IsOpen(m_PortSearch)) {
                                // A port already listed in SerialsPortsOpened is left untouched
                                // and the search ends.
                                m_StatusConnect = StatusConnect.StopSearch;
                                break;
                            }

                            var linkedToBoot = false;
                            // Boot mode is tried first. On failure the port is disposed and
                            // replaced by a fresh object for the normal attempt, so none of the
                            // boot settings carry over.
                            if (m_searchBootMode) {

                                string ignored = "", ignored2 = "";
                                if (Station_Boot_Com.LinkToBoot(serialPort, ref ignored, ref ignored2)) {
                                    linkedToBoot = true;
                                    RaiseNewConnectionBootMode(ignored, ignored2, serialPort);
                                    m_StatusConnect = StatusConnect.StopSearch;
                                }
                                else {
                                    MILEVIASerialPortHelper.Dispose(serialPort);
                                    serialPort = new SerialPort();
                                    serialPort.PortName = m_PortSearch;
                                }
                            }

                            if (!linkedToBoot) {
                                m_SerialPort = new MILEVIASerialPort(serialPort);
                                m_SerialPort.DataReceived += SerialPort_Int_DataReceived;
                                MILEVIASerialPortHelper.OpenPort(m_SerialPort._serialPort, m_PortConfig);
                                m_SerialPort.Open(m_PortConfig);
                                // With a handshake, the PC sends first and expects an ACK under
                                // Protocol_02. Without one, it waits for the station to send a NAK
                                // or handshake, and the frame protocol is set to undefined.
                                if (m_StartHandshake) {

                                    // Indicamos cambio de estado
                                    m_StatusConnect = StatusConnect.WaitACKofHS;
                                    m_Conection_FrameProtocol = global::StationsMILEVIA.Station.Protocol.Protocol_02;
                                    SendHandshake();

                                }
                                else {

                                    // Indicamos cambio de estado
                                    m_StatusConnect = StatusConnect.WaitNAKorHS;
                                    m_Conection_FrameProtocol = global::StationsMILEVIA.Station.Protocol.Protocol_undefined;

                                }
                            }

                            break;


                        case StatusConnect.WaitNAKorHS:
                        case StatusConnect.WaitACKofHS:

                            // Reaching this case means the state was not moved on during the last
                            // sleep period. The port is closed only when no retry follows.
                            m_StatusConnect = StatusConnect.StopSearch; // Finaliza el proceso

                            // Cerramos la conexión generada
                            if (m_PortSearch == "" || m_iReintentosSobrePuertoSolicitado >= MAX_REINTENTOS_SOBRE_PUERTO_SOLICITADO) {
                                // Worked case with a port name: the waiting periods run with the
                                // counter at 0, 1, 2 and 3, and only the fourth timeout closes the
                                // port. With no port name, the first timeout closes it.
                                CloseConnection();
                            }
                            // Si es conexión selectiva, reintentamos siempre que no supere el número máximo de reintentos
                            if (m_PortSearch != "") {

                                if (m_iReintentosSobrePuertoSolicitado >= MAX_REINTENTOS_SOBRE_PUERTO_SOLICITADO) {
                                    m_StatusConnect = StatusConnect.StopSearch; // Finaliza el proceso

                                }
                                else {
                                    m_StatusConnect = StatusConnect.RetryHS;

                                }

                            }

                            break;


                        case StatusConnect.RetryHS:


                            // Without a handshake nothing is resent; the retry only grants another
                            // waiting period for the station to speak.
                            m_iReintentosSobrePuertoSolicitado++;
                            if (m_StartHandshake) {

                                // Indicamos cambio de estado
                                m_StatusConnect = StatusConnect.WaitACKofHS;
                                SendHandshake();

                            }
                            else {

                                // Indicamos cambio de estado
                                m_StatusConnect = StatusConnect.WaitNAKorHS;

                            }

                            break;


                        // A state left in one of these for a full sleep period ends the search and
                        // closes the port, with no retry.
                        case StatusConnect.WaitACK:
                        case StatusConnect.WaitNum:
                        case StatusConnect.WaitFW:

                            // Abandono el proceso de conexión
                            // Indicamos cambio de estado
                            m_StatusConnect = StatusConnect.StopSearch;

                            // Cerramos la conexión generada en el estado WAIT_HANDSHAKE
                            CloseConnection();
                            break;

                    } // switch



                } // lock

                // Esperamos a que se procesen los datos
                Thread.Sleep(MS_WAIT_STATION_RESPONSE);

            } // while

        }

        #endregion SEARCH PROCESS

        #region SEND MESSAGES TO THE STATION

        // send 02 
        private void SendHandshake() {

            // Encodificación general de los bytes
            m_FrameDataOut02.Reset();

            EncodeFrame encode = m_FrameDataOut02;
            StationMessage Message = new StationMessage() {
                Data = new byte[] { 0x10 },
                TargetDevice = 0x10,
                Command = 0x00,
                FID = 0xFD
            };
            encode.Encode(Message, 25);

            // Envía bytes!
            SendBytes(m_FrameDataOut02.GetStuffedFrame());

        }

        /// <summary>
        /// Write errors are ignored. A failed handshake send shows up later as a timeout in the
        /// search loop.
        /// </summary>
        protected override void SendBytes(byte[] _bytes) {
            try {
                m_SerialPort.Write(_bytes);
            }
            catch (Exception ) {
            }
        }

        /// <summary>
        /// Zero or a negative count falls back to a 512-byte read.
        /// </summary>
        protected override byte[] ReadBytes(int numBytes = 0) {
            byte[] Data = null;

            if (numBytes < 1) {
                Data = m_SerialPort.ReadBytes(512);
            }
            else {
                Data = m_SerialPort.ReadBytes(numBytes);
            }

            return Data;
        }

        #endregion SEND MESSAGES TO THE STATION

        #region EVENT RECEIVED STATION

        /// <summary>
        /// Taking the lock means parsing happens only between steps of the search loop, never in
        /// the middle of one.
        /// </summary>
        private void SerialPort_Int_DataReceived() {

            lock (m_LockParseDataReceived) {
                ParseDataReceived();
            }

        }

        #endregion EVENT DATA RECEIVED

        #region CLOSE

        protected override void CloseConnection() {

            // Detaching first stops further parsing for a port that is being closed. The name is
            // read before disposal and removed from SerialsPortsOpened in finally, even if Dispose
            // throws.
            m_SerialPort.DataReceived -= SerialPort_Int_DataReceived;

            var port = string.Empty;
            try {
                port = m_SerialPort?.PortName ?? string.Empty;
                m_SerialPort.Dispose();
            }
            catch (Exception) {
            }
            finally {
                SerialsPortsOpened.Instance.Remove(port);
            }
        }

        #endregion CLOSE

        #region RAISE EVENTS

        /// <summary>
        /// Packs the device numbers, protocols and versions with the open port. It then detaches
        /// the handler and clears m_SerialPort, so this worker no longer reads from or closes a
        /// port that now belongs to the NewConnection subscriber.
        /// </summary>
        protected override void RaiseNewConnection(global::StationsMILEVIA.Station.Protocol commandProtocol, string sStationModel, string SoftwareVersion, string HardwareVersion, bool bootMode) {

            CConnectionData connectionData = new CConnectionData() {

                Mode = SearchMode.USB,
                pSerialPort = m_SerialPort,
                PCNumDevice = m_pcNumDevice,
                StationNumDevice = m_stationNumDevice,
                FrameProtocol = m_Conection_FrameProtocol,
                CommandProtocol = commandProtocol,
                StationModel = sStationModel,
                SoftwareVersion = SoftwareVersion,
                HardwareVersion = HardwareVersion,
                BootMode = bootMode

            };
            m_SerialPort.DataReceived -= SerialPort_Int_DataReceived;
            m_SerialPort = null;

            NewConnection?.Invoke(connectionData);

        }

        /// <summary>
        /// The boot link yields a raw SerialPort, so it is wrapped here. Only mode, Protocol_01,
        /// versions and BootMode are set; device numbers and frame protocol are left unset.
        /// </summary>
        protected void RaiseNewConnectionBootMode(string SoftwareVersion, string HardwareVersion, SerialPort newSerialPort) {

            CConnectionData connectionData = new CConnectionData() {

                Mode = SearchMode.USB,
                pSerialPort = new MILEVIASerialPort(newSerialPort),
                CommandProtocol = global::StationsMILEVIA.Station.Protocol.Protocol_01,
                SoftwareVersion = SoftwareVersion,
                HardwareVersion = HardwareVersion,
                BootMode = true
            };

            NewConnection?.Invoke(connectionData);
        }

        #endregion RAISE EVENTS
    }

}
