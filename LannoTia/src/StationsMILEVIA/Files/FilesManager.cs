/*
 * Runs file transfers with a station as request-reply exchanges. Each public call sends a start
 * request, and the handlers for the station's replies send the next block or the end request until
 * an end reply clears the lock. Meanwhile the calling thread polls that lock in WaitProcessFile,
 * which gives up on a NACK or after about 300 seconds. Reads append each returned block to one
 * growing buffer, and writes split the data into 128-byte blocks with an optional CRC at the end.
 * Listing asks for a file count and then each name.
 */
using System;
using System.Threading;

using MILEVIALib.Security;
using StationsMILEVIA.Frames;

namespace StationsMILEVIA.Files
{
    internal class FilesManager
    {
        #region Members
        /// <summary>
        /// Block size for writes.
        /// </summary>
        private const int LENGTH_FILE = 128;
        /// <summary>
        /// 3000 polls of 100 ms each cap a wait at about 300 seconds.
        /// </summary>
        private const int MAX_RETRIES_CHECK_PROCESS_FILES = 3000;
        private const int TIME_RETRY_CHECK_PROCESS_FILES = 100;

        /// <summary>
        /// Set by the public call and cleared by the end reply, by the last file name or by a failed
        /// wait. While it is set, a new call returns false or an empty array at once.
        /// </summary>
        private bool m_syncFilesLocked;
        /// <summary>
        /// Block number of the transfer in progress; while listing, the number of names received so
        /// far.
        /// </summary>
        private int m_sequenceProfileManaging;
        /// <summary>
        /// Set by a NACK or by Dispose. It is cleared when the wait it ends returns false, so the
        /// next operation can start again.
        /// </summary>
        private bool _isStationError;
        private byte[] m_readData;
        private byte[] m_writeData;
        private bool m_sendCRC;
        private UInt16 m_crc;
        private string[] m_stationFiles;
        private readonly SendFrame _sendFrame;
        private readonly ReceiveFrame _receiveFrame;
        #endregion

        #region Progress Members
        internal delegate void ProgressChangedEventHandler();

        private int _progress;
        /// <summary>
        /// Raised from the write handlers after each block is counted into _progress.
        /// </summary>
        private event ProgressChangedEventHandler ProgressChangedEvent;

        internal event ProgressChangedEventHandler ProgressChanged
        {
            add { ProgressChangedEvent += value; }
            remove { ProgressChangedEvent -= value; }
        }       
        #endregion

        #region Constructor
        public FilesManager(ReceiveFrame receiveFrame, SendFrame sendFrame)
        {
            _receiveFrame = receiveFrame;
            _sendFrame = sendFrame;
            _receiveFrame.StartReadingFile += Event_ResponseStartReadingFile;
            _receiveFrame.BlockReadingFile += Event_ResponseBlockReadingFile;
            _receiveFrame.EndReadingFile += Event_ResponseEndReadingFile;
            _receiveFrame.StartWritingFile += Event_ResponseStartWritingFile;
            _receiveFrame.BlockWritingFile += Event_ResponseBlockWritingFile;
            _receiveFrame.EndWritingFile += Event_ResponseEndWrintingFile;
            _receiveFrame.FileCount += Event_ResponseFileCount;
            _receiveFrame.FileName += Event_ResponseFileName;
        }
        #endregion
       
        public void Dispose()
        {
            // Setting the error flag makes any wait in progress end with false.
            m_stationFiles = new string[0];
            _isStationError = true;
        }

        /// <summary>
        /// Bytes counted as sent by the current write.
        /// </summary>
        public int GetUpdaterPogress()
        {
            return _progress;
        }

        #region MÉTODOS PARA LOS FICHEROS
        #region READ
        public bool ReadFile(string name, out byte[] data)
        {
            data = new byte[0];
            if (m_syncFilesLocked)
                return false;
            
            m_syncFilesLocked = true;
            // Inicializa información del fichero a leer.
            m_readData = new byte[0];

            //StartReadFile = 0x80 File start 
            _sendFrame.ReadFile_Start(name);
            // Blocks until the end reply clears the lock, a NACK sets the error flag, or the wait
            // times out.
            bool bCorrect = WaitProcessFile();

            //Resize data to original data size
            Array.Resize(ref data, m_readData.Length);
            //Copy of the datas
            Array.Copy(m_readData, 0, data, 0, m_readData.Length);
            return bCorrect;
        }

        private void Event_ResponseStartReadingFile(bool bACK, int bytesCount)
        {
            // A NACK to the start request ends the read through the error flag; no block is
            // requested.
            if (bACK == false)
            {
                _isStationError = true;
                return;
            }
            // Process next message when is ready.
            m_sequenceProfileManaging = 0;

            //ReadFileBlock = 0x81 File block
            _sendFrame.ReadFile_Block(m_sequenceProfileManaging);
        }

        private void Event_ResponseBlockReadingFile(int sequence, byte[] data)
        {
            // An empty block marks the end of the file, so the end request is sent instead of
            // another block request.
            if (data.Length == 0)
            {
                //ReadFileEnd = 0x83 File end
                _sendFrame.ReadFile_End();
                return;
            }
            // Appends the block and asks for the next sequence number.
            int iLastLength = m_readData.Length;
            Array.Resize(ref m_readData, m_readData.Length + data.Length);
            Array.Copy(data, 0, m_readData, iLastLength, data.Length);
            m_sequenceProfileManaging++;

            //ReadFileBlock = 0x81 File block
            _sendFrame.ReadFile_Block(m_sequenceProfileManaging);
        }

        private void Event_ResponseEndReadingFile()
        {
            // Clearing the lock lets WaitProcessFile return true.
            m_syncFilesLocked = false;
        }
        #endregion

        #region SEND
        public bool SendFile(string name, byte[] data, bool sendCRC = false)
        {
            if (m_syncFilesLocked)
                return false;
            // The CRC covers the whole data and goes out with the end request.
            m_sendCRC = sendCRC;
            if(m_sendCRC)
                m_crc = CRC16_CCITT_XModem.ComputeChecksum(data);
            m_syncFilesLocked = true;
            m_writeData = data;
            // Progress restarts at zero for each write.
            _progress = 0;
            //WriteFileStart = 0x90 File start
            _sendFrame.WriteFile_Start(name, m_writeData.Length);
            return WaitProcessFile();
        }

        private void Event_ResponseStartWritingFile(bool bACK)
        {
            if (bACK == false)
            {
                _isStationError = true;
                return;
            }
            // Process next message when is ready.
            m_sequenceProfileManaging = 0;
            // Sends the first block, sequence 0.
            ProcessWriteFile();
        }

        private void Event_ResponseBlockWritingFile(int sequence, bool bACK)
        {
            if (bACK == false)
            {
                _isStationError = true;
                return;
            }
            // Each block ACK moves on to the next block.
            m_sequenceProfileManaging++;
            ProcessWriteFile();
        }

        private void Event_ResponseEndWrintingFile()
        {
            m_syncFilesLocked = false;
        }

        private void ProcessWriteFile()
        {
            // Process files
            int blockLength = 0;
            // For 300 bytes, sequences 0 and 1 give 128 each and sequence 2 gives 300 - 256 = 44.
            // Sequence 3 gives -84, so the end request is sent.
            if (LENGTH_FILE * (m_sequenceProfileManaging + 1) < m_writeData.Length)
            {
                // Tamaño del bloque 128 bytes
                blockLength = LENGTH_FILE;
            }
            else
            {
                blockLength = m_writeData.Length - LENGTH_FILE * m_sequenceProfileManaging;
            }

            _progress += blockLength;
            ProgressChangedEvent?.Invoke();

            // A length of zero or below means all data has been sent, so the end request follows.
            // Empty data goes straight to it.
            if (blockLength > 0)
            {
                byte[] array = new byte[blockLength];
                Array.Copy(m_writeData, m_sequenceProfileManaging * LENGTH_FILE, array, 0, blockLength);
                //WriteFileBlock = 0x91 Write block
                _sendFrame.WriteFile_Block(m_sequenceProfileManaging, array);
            }
            else
            {
                //WriteFileEnd = 0x92 File end
                _sendFrame.WriteFile_End(m_sendCRC, m_crc);
            }
        }
        #endregion

        #region READ FILES BY EXTENSIONS
        public string[] ReadFilesByExtension(string fileExtension)
        {
            if (m_syncFilesLocked)
                return new string[0];

            m_syncFilesLocked = true;
            _sendFrame.ReadFileCount(fileExtension);
            // The wait result is not used. The list returned is whatever m_stationFiles holds when
            // the wait ends, which after a failed wait can be a partly filled or earlier list.
            WaitProcessFile();
            return m_stationFiles;
        }

        private void Event_ResponseFileCount(int count)
        {
            // All name requests are sent at once, and the replies fill slots in arrival order. A
            // count of zero unlocks at once, since no name reply is requested.
            m_stationFiles = new string[count];
            m_sequenceProfileManaging = 0;
            for (int i = 0; i < count; ++i)
            {
                _sendFrame.ReadFileName(i);
            }
            if (count == 0)
            {
                m_syncFilesLocked = false;
            }
        }

        private void Event_ResponseFileName(string fileName)
        {
            // Names beyond the announced count are not stored.
            if (m_sequenceProfileManaging < m_stationFiles.Length)
            {
                m_stationFiles[m_sequenceProfileManaging] = fileName;
                m_sequenceProfileManaging++;
            }
            if(m_sequenceProfileManaging == m_stationFiles.Length)
            {
                // The last expected name ends the listing, and WaitProcessFile returns true.
                m_syncFilesLocked = false;
            }
        }
        #endregion

        #region WAIT
        private bool WaitProcessFile()
        {
            bool bCorrect = false;
            int iRetries = MAX_RETRIES_CHECK_PROCESS_FILES;
            while (iRetries > 0)
            {
                // The error flag is checked before the lock, so a NACK ends the wait with false.
                if(_isStationError)
                    break;
                if (m_syncFilesLocked == false)
                {
                    bCorrect = true;
                    break;
                }
                --iRetries;
                Thread.Sleep(TIME_RETRY_CHECK_PROCESS_FILES);
            }
            // A failed wait clears both flags so the next call can start.
            if (!bCorrect)
            {
                m_syncFilesLocked = false;
                _isStationError = false;
            }
            return bCorrect;
        }
        #endregion
        #endregion
    }
}
