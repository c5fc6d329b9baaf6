/*
 * Uploads a firmware image to a station as numbered parts of at most 524288 bytes plus a JSON
 * descriptor, then asks the station to apply it. UpdateFirmware starts a background task. That
 * task makes up to five sending rounds, and each round skips files the station already lists. It
 * then keeps writing remote mode UPDATE_AUTOMATIC until the remote-mode status handler reports
 * ready or error. The ready and error flags are shared between that handler and the worker thread.
 * Progress is computed from the current part index and the FilesManager progress, and is forwarded
 * through ProgressChanged.
 */
using Newtonsoft.Json.Linq;
using MILEVIALib.Extensions;
using MILEVIALib.Security;
using StationsMILEVIA.Files;
using StationsMILEVIA.Frames;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;


namespace StationsMILEVIA
{
    internal class CUpdateFirmwareFile
    {
        /// <summary>
        /// Part size in bytes (512 KiB); both slicing and progress maths depend on it.
        /// </summary>
        private const int MAX_SIZE_FILE = 524288;

        /// <summary>
        /// Número de intentos de envío de fichero si falla.
        /// </summary>
        private const int RETRY_SEND_FILES = 5;

        /// <summary>
        /// Gestor de archivos de la estación.
        /// </summary>
        private readonly FilesManager m_filesManager;

        /// <summary>
        /// Part count, current part index and total length are kept as fields so GetUpdaterPogress
        /// can read them while the worker runs.
        /// </summary>
        private int m_numPacks;
        private int m_iNumPack;
        private int m_dataLength;

        /// <summary>
        /// Actualización desde el fichero preparada.
        /// </summary>
        private bool m_readyUpdateFile;
        private bool m_errorUpdateFile;

        private readonly SendFrame02_SOLD m_Frames02_SOLD;
        private readonly ReceiveFrame02_SOLD m_ReceiveFrameSOLD_02;

        public bool IsUpdating { get; private set; }

        #region Event
        internal delegate void ProgressChangedEventHandler(int progress);
        private ProgressChangedEventHandler ProgressChangedEvent;
        internal event ProgressChangedEventHandler ProgressChanged
        {
            add => ProgressChangedEvent += value;
            remove => ProgressChangedEvent -= value;
        }
        #endregion


        public CUpdateFirmwareFile(FilesManager filesManager, ReceiveFrame02_SOLD receiveFrameSOLD_02, SendFrame02_SOLD frames02)
        {
            m_Frames02_SOLD = frames02;
            m_ReceiveFrameSOLD_02 = receiveFrameSOLD_02;
            // Station status replies drive the ready and error flags that end the wait after
            // sending.
            m_ReceiveFrameSOLD_02.RemoteModeStatus += Event_RemoteModeStatus;

            m_filesManager = filesManager;
            // Each FilesManager progress tick is turned into an overall percentage and raised as
            // ProgressChanged.
            m_filesManager.ProgressChanged += UpdateProgressChanged;
        }

        public void Dispose()
        { }


        /// <summary>
        /// Modo remoto: Envio de actualización del programa.
        /// Envia el archivo troceado en partes y un fichero con su descripción.
        /// </summary>
        public void UpdateFirmware(string swVersion, byte[] data)
        {
            // Returns at once, IsUpdating already true.
            IsUpdating = true;
            Task.Run(() => UpdateFirmwareProcess(swVersion, data));
        }


        private void UpdateFirmwareProcess(string swVersion, byte[] data)
        {
            bool bFilesSent = false;
            m_dataLength = data.Length;

            if (m_dataLength == 0)
            {
                IsUpdating = false;
                return;
            }

            // Example: 1,200,000 bytes gives ceil(2.29) = 3 parts.
            m_numPacks = (int)Math.Ceiling(m_dataLength / (double)MAX_SIZE_FILE);

            for (int iRetry = 0; iRetry < RETRY_SEND_FILES; iRetry++)
            {
                m_readyUpdateFile = false;
                m_errorUpdateFile = false;
                bFilesSent = true;
                List<string> filesFirmware = new List<string>();
                // On a retry, files that reached the station in a failed round are listed here and
                // are not sent again.
                filesFirmware.AddRange(m_filesManager.ReadFilesByExtension("milevia"));

                if (!filesFirmware.Contains(swVersion + ".j00"))
                {
                    JObject configFile = new JObject
                    {   // json_version
                        ["_v"] = 1,
                        // Nombre del archivo en el Firmware
                        ["name"] = swVersion + ".milevia",
                        // Numero de partes
                        ["num"] = m_numPacks,
                        // Código de seguridad CRC del archivo entero
                        ["crc"] = CRC16_CCITT_XModem.ComputeChecksum(data),
                        // path en el que se dejará el archivo
                        ["path"] = "/foo/var"
                    };

                    // The &= means a single failed send marks the whole round as failed.
                    bFilesSent &= m_filesManager.SendFile(swVersion + ".j00", Encoding.ASCII.GetBytes(configFile.ToString()), true);
                }


                for (m_iNumPack = 1; m_iNumPack <= m_numPacks; m_iNumPack++)
                {
                    // Part names are the version plus .j01, .j02 and so on; .j00 is the
                    // descriptor.
                    string strFileXX = swVersion + ".j" + m_iNumPack.ToString("00");
                    if (!filesFirmware.Contains(strFileXX))
                    {
                        int iSplit = m_iNumPack - 1;
                        // The last part takes only the remainder: with 1,200,000 bytes, part 3 is
                        // 1,200,000 − 2×524288 = 151,424 bytes.
                        byte[] dataSplit = data.SubArray((iSplit) * MAX_SIZE_FILE, (m_iNumPack) * MAX_SIZE_FILE < m_dataLength ? MAX_SIZE_FILE : m_dataLength - (iSplit) * MAX_SIZE_FILE);

                        bFilesSent &= m_filesManager.SendFile(strFileXX, dataSplit, true);
                    }
                }

                if (bFilesSent)
                    break;
            }

            if (bFilesSent)
            {
                int t = 240; //Intervalo máx 120 segundos
                // Sends the request every 500 ms until the status handler sets either flag or the
                // countdown ends. If all five rounds failed, nothing is requested.
                while (t > 0)
                {
                    m_Frames02_SOLD.WriteRemoteMode(DataMILEVIA.RemoteMode.UPDATE_AUTOMATIC);
                    Thread.Sleep(500);
                    t--;

                    if (m_readyUpdateFile || m_errorUpdateFile)
                        break;
                }

                // Once the station is ready and has reported no error, the request is sent one
                // more time.
                if (m_readyUpdateFile && !m_errorUpdateFile)
                    m_Frames02_SOLD.WriteRemoteMode(DataMILEVIA.RemoteMode.UPDATE_AUTOMATIC);
            }

            IsUpdating = false;
        }

        /// <summary>
        /// Calcula el valor para la barra de progreso
        /// </summary>
        public int GetUpdaterPogress()
        {
            int nProgress = 0;

            if (m_numPacks != 0)
            {
                // Bytes in finished parts plus the FilesManager figure for the current part. For
                // example, part 2 with 262144 reported gives 786432 of 1,200,000, which is 65%.
                nProgress = (m_iNumPack - 1) * MAX_SIZE_FILE + m_filesManager.GetUpdaterPogress();
                nProgress = (int)((nProgress / (double)m_dataLength) * 100);
            }

            return nProgress;
        }

        private void UpdateProgressChanged()
        {
            ProgressChangedEvent?.Invoke(GetUpdaterPogress());
        }

        /// <summary>
        /// Recibe el estado del modo remoto
        /// </summary>
        private void Event_RemoteModeStatus(DataMILEVIA.RemoteModeStatus status)
        {
            // Any status other than COMPACTING_UPDATE_FILE counts as ready, including the error
            // statuses. The wait therefore ends on an error, and the check after the loop filters
            // that case out.
            m_readyUpdateFile = status != DataMILEVIA.RemoteModeStatus.COMPACTING_UPDATE_FILE;
            m_errorUpdateFile = status == DataMILEVIA.RemoteModeStatus.INCORRECT_UPDATE_FILE
                || status == DataMILEVIA.RemoteModeStatus.INCORRECT_CRC_UPDATE_FILE 
                    || status == DataMILEVIA.RemoteModeStatus.INVALID_VERSION;
        }
    }
}
