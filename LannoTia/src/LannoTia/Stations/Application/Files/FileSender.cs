/*
 * Reads, writes and lists files on a station by driving a request-reply exchange through SendFrame
 * and handling the matching ReceiveFrame events. Each public call sets the shared _syncFilesLocked
 * flag, sends the first request and then blocks in WaitProcessFile. The event handlers run as
 * replies arrive: each sends the next request, and the final reply clears the flag. A NACK sets
 * _isStationError instead, which ends the wait with false. Only one operation runs at a time: a
 * call made while the flag is set returns at once with false or an empty array.
 */
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Stations.Application.Frames.Receive;
using LannoTia.Stations.Application.Frames.Send;
using LannoTia.Stations.Domain.Frames;
using MILEVIALib.Security;
using System;
using System.Threading;


namespace LannoTia.Stations.Application.Files
{
    class FileSender
    {
        // Constantes de la clase para el almacenamiento de ficheros
        private const int LENGTH_FILE = 128;

        /// <summary>
        /// WaitProcessFile checks every 100 ms up to 3000 times, so one operation can block its
        /// caller for about 300 seconds before giving up.
        /// </summary>
        private const int MAX_RETRIES_CHECK_PROCESS_FILES = 3000;
        private const int TIME_RETRY_CHECK_PROCESS_FILES = 100;

        private readonly SendFrame _sendFrame;
        private readonly ReceiveFrame _receiveFrame;

        private bool _syncFilesLocked = false;   // Control de mensajes síncronos en progreso

        /// <summary>
        /// Shared cursor: the block sequence while reading or writing, and the count of names
        /// received while listing.
        /// </summary>
        private int _sequenceProfileManaging;

        /// <summary>
        /// Set by a rejected reply or by Dispose. It is cleared after each wait unless the sender
        /// was disposed, in which case every later WaitProcessFile returns false on its first check.
        /// </summary>
        private bool _isStationError = false;
        private bool _disposed = false;

        private byte[] _readData;
        private byte[] _writeData;
        private bool _sendCRC;
        private ushort _crc;
        private string[] _stationFiles;
        private int _progress;

        internal delegate void ProgressChangedEventHandler();
        internal event ProgressChangedEventHandler ProgressChanged;

        public FileSender(ReceiveFrame receiveFrame, SendFrame sendFrame)
        {
            _receiveFrame = receiveFrame;
            _sendFrame = sendFrame;

            _receiveFrame.StartReadingFile += new ReceiveFrame.StartReadingFileEventHandler(Event_ResponseStartReadingFile);
            _receiveFrame.BlockReadingFile += new ReceiveFrame.BlockReadingFileEventHandler(Event_ResponseBlockReadingFile);
            _receiveFrame.EndReadingFile += new ReceiveFrame.EndReadingFileEventHandler(Event_ResponseEndReadingFile);
            _receiveFrame.StartWritingFile += new ReceiveFrame.StartWritingFileEventHandler(Event_ResponseStartWritingFile);
            _receiveFrame.BlockWritingFile += new ReceiveFrame.BlockWritingFileEventHandler(Event_ResponseBlockWritingFile);
            _receiveFrame.EndWritingFile += new ReceiveFrame.EndWritingFileEventHandler(Event_ResponseEndWrintingFile);
            _receiveFrame.FileCount += new ReceiveFrame.FileCountEventHandler(Event_ResponseFileCount);
            _receiveFrame.FileName += new ReceiveFrame.FileNameEventHandler(Event_ResponseFileName);
        }

        public void Dispose()
        {
            _stationFiles = Array.Empty<string>();
            _disposed = true;
            _isStationError = true;
        }

        public int GetUpdaterPogress()
        {
            return _progress;
        }

        /// <summary>
        /// The bytesCount reported by the start reply is not used; the result is whatever the block
        /// replies delivered. data receives a copy of that buffer even when the wait fails, so a
        /// false result can come with partial content.
        /// </summary>
        public bool ReadFile(string name, out byte[] data)
        {
            data = Array.Empty<byte>();

            if (_syncFilesLocked) return false;
            _syncFilesLocked = true;
            _readData = new byte[0];

            _sendFrame.ReadFile_Start(name, StationFrame.Priority.Hight);

            bool result = WaitProcessFile();
            Array.Resize(ref data, _readData.Length);
            Array.Copy(_readData, 0, data, 0, _readData.Length);
            return result;
        }

        private void Event_ResponseStartReadingFile(bool bACK, int bytesCount)
        {
            if (!bACK)
            {
                _isStationError = true;
                return;
            }

            _sequenceProfileManaging = 0;
            _sendFrame.ReadFile_Block(_sequenceProfileManaging, StationFrame.Priority.Hight);
        }

        /// <summary>
        /// A non-empty block is appended and the next sequence requested. The first empty block
        /// marks the end and triggers the end request, whose reply clears the lock. The sequence
        /// argument is not compared with the cursor.
        /// </summary>
        private void Event_ResponseBlockReadingFile(int sequence, byte[] data)
        {
            if (data.Length != 0)
            {
                int index = _readData.Length;
                Array.Resize(ref _readData, _readData.Length + data.Length);
                Array.Copy(data, 0, _readData, index, data.Length);
                _sequenceProfileManaging += 1;
                _sendFrame.ReadFile_Block(_sequenceProfileManaging, StationFrame.Priority.Hight);
            }
            else
            {
                _sendFrame.ReadFile_End(StationFrame.Priority.Hight);
            }
        }

        private void Event_ResponseEndReadingFile()
        {
            _syncFilesLocked = false;
        }

        /// <summary>
        /// With sendCRC, the checksum from CRC16_CCITT_XModem is computed over the whole buffer
        /// before the first frame and carried in the end frame. The station is told the total
        /// length up front, and blocks follow only once it acknowledges the start.
        /// </summary>
        public bool SendFile(string name, byte[] data, bool sendCRC = false)
        {
            if (_syncFilesLocked) return false;

            _sendCRC = sendCRC;

            if (_sendCRC)
            {
                _crc = CRC16_CCITT_XModem.ComputeChecksum(data);
            }

            _syncFilesLocked = true;
            _writeData = data;

            _progress = 0;

            _sendFrame.WriteFile_Start(name, _writeData.Length, StationFrame.Priority.Hight);
            bool sent = WaitProcessFile();
            // Progress belongs to the transfer in flight: a caller counting several files must
            // not see this one's bytes again under the next file's number.
            _progress = 0;
            return sent;
        }

        private void Event_ResponseStartWritingFile(bool bACK)
        {
            if (!bACK)
            {
                _isStationError = true;
                return;
            }
            _sequenceProfileManaging = 0;
            ProcessWriteFile();
        }

        /// <summary>
        /// Each acknowledgement advances to the next 128-byte block. A NACK stops the chain, since
        /// no further block is sent and the wait sees the error flag.
        /// </summary>
        private void Event_ResponseBlockWritingFile(int sequence, bool bACK)
        {
            if (!bACK)
            {
                _isStationError = true;
                return;
            }
            _sequenceProfileManaging += 1;
            ProcessWriteFile();
        }

        private void Event_ResponseEndWrintingFile()
        {
            _syncFilesLocked = false;
        }

        /// <summary>
        /// Picks the next block from the cursor. Example with 300 bytes: sequences 0 and 1 send 128
        /// bytes each, sequence 2 sends 300 - 256 = 44, and sequence 3 computes 0 and sends the end
        /// frame. _progress sums to 300, and ProgressChanged fires once per block plus once for the
        /// end.
        /// </summary>
        private void ProcessWriteFile()
        {
            int length;
            if (LENGTH_FILE * (_sequenceProfileManaging + 1) < _writeData.Length)
            {
                length = LENGTH_FILE;
            }
            else
            {
                // A file whose length is an exact multiple of 128 also reaches 0 here on the
                // following sequence. An empty file goes straight to the end frame at sequence 0.
                // Past the last block the difference is negative; it counts as 0.
                length = Math.Max(0, _writeData.Length - LENGTH_FILE * _sequenceProfileManaging);
            }

            _progress += length;
            ProgressChanged?.Invoke();

            if (length > 0)
            {
                var block_data = new byte[length];
                Array.Copy(_writeData, _sequenceProfileManaging * LENGTH_FILE, block_data, 0, length);
                _sendFrame.WriteFile_Block(_sequenceProfileManaging, block_data, StationFrame.Priority.Hight);
            }
            else
            {
                _sendFrame.WriteFile_End(StationFrame.Priority.Hight, _sendCRC, _crc);
            }
        }


        /// <summary>
        /// The result of the wait is not checked. If the listing is rejected or times out, the
        /// array is returned only as far as the name replies filled it.
        /// </summary>
        public string[] ReadFilesByExtension(string fileExtension)
        {
            if (_syncFilesLocked) return Array.Empty<string>();

            _syncFilesLocked = true;
            _sendFrame.ReadFileCount(fileExtension, StationFrame.Priority.Hight);

            WaitProcessFile();
            return _stationFiles;
        }

        /// <summary>
        /// Allocates one slot per file and requests every name at once by index. With a count of 0
        /// no name reply will come, so the lock is released here.
        /// </summary>
        private void Event_ResponseFileCount(int count)
        {
            _stationFiles = new string[count];
            _sequenceProfileManaging = 0; // used as counter
            for (int i = 0; i < count; i++)
            {
                _sendFrame.ReadFileName(i, StationFrame .Priority.Hight);
            }

            if (count == 0)
            {
                _syncFilesLocked = false;
            }
        }

        /// <summary>
        /// Names are stored in arrival order, not by the index requested, and replies beyond the
        /// announced count are dropped. The lock is released once the last expected name is in.
        /// </summary>
        private void Event_ResponseFileName(string fileName)
        {
            if (_sequenceProfileManaging < _stationFiles.Length)
            {
                _stationFiles[_sequenceProfileManaging] = fileName;
                _sequenceProfileManaging++;
            }
            if (_sequenceProfileManaging == _stationFiles.Length)
            {
                _syncFilesLocked = false;
            }
        }

        /// <summary>
        /// Returns true only when a reply cleared the lock before an error or the timeout.
        /// Afterwards the lock is forced off in every case, so a transfer that timed out or was
        /// rejected does not block the next call.
        /// </summary>
        private bool WaitProcessFile()
        {
            bool result = false;
            int iRetries = MAX_RETRIES_CHECK_PROCESS_FILES;
            while (iRetries > 0)
            {
                if (_isStationError)
                {
                    break;
                }
                else if (!_syncFilesLocked)
                {
                    result = true;
                    break;
                }
                iRetries--;
                Thread.Sleep(TIME_RETRY_CHECK_PROCESS_FILES);
            }
            _syncFilesLocked = false;
            if (!_disposed) _isStationError = false;
            return result;
        }
    }
}
