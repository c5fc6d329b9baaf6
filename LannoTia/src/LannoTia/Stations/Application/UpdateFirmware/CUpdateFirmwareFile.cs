/*
 * Uploads a firmware image to a station on a background task, as numbered pack files of at most
 * 0x80000 bytes preceded by a JSON descriptor. An upload pass is repeated up to five times, and
 * each pass skips names the sender already lists. After a pass with no failed send, the station is
 * asked again and again to enter automatic-update remote mode until a status frame sets the ready
 * or error flag. Progress from the sender becomes a percentage that never falls during one update.
 */
using MILEVIALib.Extensions;
using MILEVIALib.Security;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LannoTia.Stations.Application.Files;
using LannoTia.Stations.Application.Frames.Receive;
using LannoTia.Stations.Application.Frames.Send;
using static LannoTia.Stations.Domain.Frames.StationFrame;
using LannoTia.Stations.Domain.RemoteMode;

namespace LannoTia.Stations.Application.UpdateFirmware
{
    internal class CUpdateFirmwareFile
    {
        /// <summary>
        /// Pack size in bytes, used both to slice the image and to compute progress, so the two
        /// agree.
        /// </summary>
        private const int MAX_SIZE_FILE = 0x80000;
        private const int RETRY_SEND_FILES = 5;

        private readonly FileSender _filesManager;

        //Respuesta a actualizar firmware
        private int _numPacks;
        /// <summary>
        /// Pack being sent, counted from 1; it is 0 while the descriptor is handled, which keeps
        /// progress at 0.
        /// </summary>
        private int _iNumPack;
        private int _dataLength;
        /// <summary>
        /// Set by status frames on the receiver's side and polled by the wait that follows the
        /// upload.
        /// </summary>
        private bool _readyUpdateFile;
        private bool _errorUpdateFile;
        private readonly object _progressLock = new object();
        /// <summary>
        /// Highest percentage reported so far, guarded by _progressLock and reset by each
        /// UpdateFirmware call.
        /// </summary>
        private int _progressReported;

        //Frames
        private readonly SendFrame02_SOLD _frames02_SOLD;
        private readonly ReceiveFrame02_SOLD _receiveFrameSOLD_02;

        internal delegate void ProgressChangedEventHandler(Int32 progress);
        private ProgressChangedEventHandler ProgressChangedEvent;
        internal event ProgressChangedEventHandler ProgressChanged
        {
            add => ProgressChangedEvent += value;
            remove => ProgressChangedEvent -= value;
        }
        public bool IsUpdating { get; private set; } = false;

        /// <summary>
        /// Raised after every update, success or not, once IsUpdating is false.
        /// </summary>
        internal event Action UpdateFinished;
        public CUpdateFirmwareFile(FileSender filesManager, ReceiveFrame02_SOLD receiveFrameSOLD_02, SendFrame02_SOLD frames02)
        {
            _frames02_SOLD = frames02;

            _receiveFrameSOLD_02 = receiveFrameSOLD_02;
            _receiveFrameSOLD_02.RemoteModeStatus += Event_RemoteModeStatus;

            _filesManager = filesManager;
            _filesManager.ProgressChanged += UpdateProgressChanged;

        }

        public void Dispose()
        {
        }

        public void UpdateFirmware(String swVersion, Byte[] data)
        {
            // Returns at once, IsUpdating already true. Watch IsUpdating, ProgressChanged and
            // UpdateFinished.
            IsUpdating = true;
            _progressReported = 0;
            Task.Run(() =>
            {
                UpdateFirmwareProcess(swVersion, data);
                IsUpdating = false;
                UpdateFinished?.Invoke();
            });
        }
        private void UpdateFirmwareProcess(String swVersion, Byte[] data)
        {
            Boolean success = false;

            _dataLength = data.Length;

            // An empty image returns before anything is sent, so UpdateFinished is raised with no
            // upload and no remote mode written.
            if (_dataLength == 0)
            {
                return;
            }

            // Rounded up so a partial last pack counts: 0x120000 bytes give 2.25, hence 3 packs.
            _numPacks = (Int32)Math.Ceiling((Double)_dataLength / MAX_SIZE_FILE);

            for (Int32 sendFollderCount = 0; sendFollderCount < RETRY_SEND_FILES; sendFollderCount++)
            {
                _readyUpdateFile = false;
                _errorUpdateFile = false;
                _iNumPack = 0;
                success = true;
                List<String> listFiles = new List<String>();

                // The listing is read again on each pass, so files sent in a failed pass are not
                // sent twice.
                listFiles.AddRange(_filesManager.ReadFilesByExtension("milevia"));

                if (!listFiles.Contains(swVersion + ".j00"))
                {
                    JObject jFile = new JObject
                    {
                        ["_v"] = 1,
                        ["name"] = swVersion + ".milevia",
                        ["num"] = _numPacks,
                        ["crc"] = CRC16_CCITT_XModem.ComputeChecksum(data),
                        ["path"] = "/foo/var"
                    };

                    success &= _filesManager.SendFile(swVersion + ".j00", Encoding.ASCII.GetBytes(jFile.ToString()), true);

                }

                for (_iNumPack = 1; _iNumPack <= _numPacks; _iNumPack++)
                {
                    String fileMD5 = swVersion + ".j" + _iNumPack.ToString("00");

                    if (!listFiles.Contains(fileMD5))
                    {
                        Int32 i = _iNumPack - 1;
                        // Every pack but the last is full. For 0x120000 bytes, pack 3 has i = 2
                        // and offset 0x100000, and since 0x180000 is not below the length it takes
                        // the remaining 0x20000 bytes.
                        Byte[] file = data.SubArray(i * MAX_SIZE_FILE, _iNumPack * MAX_SIZE_FILE < _dataLength ? MAX_SIZE_FILE : _dataLength - (i * MAX_SIZE_FILE));
                        // One failed send fails the whole pass, but the other packs are still
                        // tried.
                        success &= _filesManager.SendFile(fileMD5, file, true);
                    }
                }
                if (success)
                {
                    break;
                }
            }

            if (success)
            {
                // Up to 240 rounds of 500 ms, about two minutes, sending the request again each
                // round.
                for (Int32 statusFollderCount = 240; statusFollderCount > 0; statusFollderCount--)
                {
                    _frames02_SOLD.WriteRemoteMode(RemoteMode.UPDATE_AUTOMATIC, Priority.Hight);
                    Thread.Sleep(500);
                    if (_readyUpdateFile || _errorUpdateFile)
                    {
                        break;
                    }
                }

                // Any status other than compacting sets the ready flag, error statuses included,
                // so both flags must be checked.
                if (_readyUpdateFile & !_errorUpdateFile)
                {
                    _frames02_SOLD.WriteRemoteMode(RemoteMode.UPDATE_AUTOMATIC, Priority.Hight);
                    // Leaves the queued request time to go out before UpdateFinished lets the
                    // station be disposed with its link.
                    Thread.Sleep(1000);
                }
            }
        }
        public Int32 GetUpdaterPogress()
        {
            int progress = 0;

            // No packs means nothing has been sent, and pack 0 is the descriptor, so progress stays
            // 0. Then: the packs before the one being sent, plus its bytes sent so far.
            if (_numPacks != 0 && _iNumPack != 0)
            {
                progress += ((_iNumPack - 1) * MAX_SIZE_FILE) + _filesManager.GetUpdaterPogress();
                // The byte count is clamped to the length, then turned into a percentage. Pack 2
                // of 0x120000 bytes with 0x40000 bytes sent gives 0xC0000 / 0x120000, which
                // truncates to 66.
                progress = (Int32)(((Double)Math.Min(progress, _dataLength) / (Double)_dataLength) * 100f);
            }

            // Between two packs (the sender is back at 0, the pack number not yet moved on) and on
            // a retry the value computed falls back; the value reported never falls in an update.
            lock (_progressLock)
            {
                _progressReported = Math.Max(_progressReported, progress);
                return _progressReported;
            }
        }

        private void UpdateProgressChanged()
        {
            ProgressChangedEvent?.Invoke(GetUpdaterPogress());
        }

        private void Event_RemoteModeStatus(RemoteModeStatus status)
        {
            // Both flags are overwritten on every status frame, so a later status replaces an
            // earlier one.
            _readyUpdateFile = status != RemoteModeStatus.COMPACTING_UPDATE_FILE;
            _errorUpdateFile = (status == RemoteModeStatus.INCORRECT_UPDATE_FILE ||
               status == RemoteModeStatus.INCORRECT_CRC_UPDATE_FILE ||
               status == RemoteModeStatus.INVALID_VERSION);
        }
    }
}
