using System;
using System.Threading;
using System.Threading.Tasks;
using LannoTia.Stations.Application.Frames.Receive;
using LannoTia.Stations.Application.Frames.Send;
using LannoTia.Stations.Domain.Frames;

namespace LannoTia.Stations.Application.UpdateFirmware
{
    /// <summary>
    /// Reflashes a protocol-02 station over its own frame link, one step at a time, each step
    /// waiting for the station's answer before the next is sent:
    /// <code>
    /// 0x22 ClearMemoryFlash  data = firmware name (UTF-8)       -> wait ClearingFlashFinished (delayed response)
    /// per block, offset 0, 128, 256, ...:
    ///   0x23 AddressMemoryFlash data = offset, 4 bytes LE       -> wait AddressMemoryFlashFinished
    ///   0x24 DataMemoryFlash    data = the block's bytes         -> wait DataMemoryFlashFinished
    /// 0x25 EndProgramming    data = []                          -> wait EndProgFinished
    /// 0x26 EndBootloader     data = []                          (sent, not waited for)
    /// </code>
    /// Choices, as nothing in the repository fixes the layout:
    /// - The image is the raw bytes of UpdateStationData.Firmware, sent unchanged from offset 0.
    /// - Blocks are BLOCK_SIZE (128) bytes, the last one shorter. A frame carries at most 255 data
    ///   bytes, and 128 is also the file-transfer block size.
    /// - The firmware name in ClearMemoryFlash is the model the image is for (the old SendFrame02_PH
    ///   calls it "the firmware file name, the station's name"). hw and protocol are not sent.
    /// - 0x22..0x25 go to the address given (the station's device number); 0x26 goes to the
    ///   sender's own device number, as SendFrame02_X.EndBootloader takes no address.
    /// A step with no answer within its time-out ends the update. Success or not, the update ends
    /// with IsUpdating false and UpdateMicroFirmwareFinished, which makes Program drop the station
    /// ("disconnection"); the rebooted station is found by the next search.
    /// </summary>
    internal class CUpdateFirmware02
    {
        #region Vars ...
        #region Constants ...
        /// <summary>
        /// Image bytes per DataMemoryFlash frame.
        /// </summary>
        private const int BLOCK_SIZE = 128;

        /// <summary>
        /// Time-outs per step, in milliseconds. They are longer than the link's own five tries
        /// (5 x 500 ms, or 5 x 15 s for ClearMemoryFlash, which is sent as a delayed response), so
        /// the link's resends run first.
        /// </summary>
        private const int TIMEOUT_CLEAR_FLASH = 80 * 1000;
        private const int TIMEOUT_STEP = 10 * 1000;

        /// <summary>
        /// EndBootloader is not answered with an event. This leaves the queued frame time to go out
        /// before the finished event lets the station be disposed with its link.
        /// </summary>
        private const int TIME_SEND_END_BOOTLOADER = 1000;
        #endregion

        #region Events ...
        public delegate void ProgressChangedEventHandler(int progress);
        public event ProgressChangedEventHandler ProgressChanged
        {
            add { ProgressChangedEvent += value; }
            remove { ProgressChangedEvent -= value; }
        }
        private ProgressChangedEventHandler ProgressChangedEvent;

        public delegate void UpdateMicroFirmwareFinishedEventHandler(string stationUUID);
        public event UpdateMicroFirmwareFinishedEventHandler UpdateMicroFirmwareFinished
        {
            add { UpdateMicroFirmwareFinishedEvent += value; }
            remove { UpdateMicroFirmwareFinishedEvent -= value; }
        }
        private UpdateMicroFirmwareFinishedEventHandler UpdateMicroFirmwareFinishedEvent;
        #endregion

        #region Vars:Private ...
        /// <summary>
        /// The flash methods of one SendFrame02_X. They live in each subclass, not in SendFrame, so
        /// each constructor overload hands its pair's methods in as these delegates.
        /// </summary>
        private delegate void ClearMemoryFlashSender(string firmwareName, byte address, StationFrame.Priority priority);
        private delegate void MemoryFlashSender(byte[] data, byte address, StationFrame.Priority priority);
        private delegate void EndProgrammingSender(byte address, StationFrame.Priority priority);
        private delegate void EndBootloaderSender(StationFrame.Priority priority);

        private enum Step { None, ClearFlash, Address, Data, EndProgramming }

        private readonly string _UUID;
        private readonly ClearMemoryFlashSender _clearMemoryFlash;
        private readonly MemoryFlashSender _addressMemoryFlash;
        private readonly MemoryFlashSender _dataMemoryFlash;
        private readonly EndProgrammingSender _endProgramming;
        private readonly EndBootloaderSender _endBootloader;

        private readonly object _lock = new object();
        /// <summary>
        /// Set by the reply handler when the answer of the awaited step arrives. A reply for another
        /// step is ignored.
        /// </summary>
        private readonly AutoResetEvent _stepAnswered = new AutoResetEvent(false);
        private volatile Step _awaitedStep = Step.None;

        private volatile bool _isUpdating;
        private volatile int _progress;
        #endregion
        #endregion

        #region Constructor ...
        public CUpdateFirmware02(string uuid, ReceiveFrame02_CL receiveFrame, SendFrame02_CL sendFrame)
            : this(uuid, receiveFrame, sendFrame.ClearMemoryFlash, sendFrame.AddressMemoryFlash,
                   sendFrame.DataMemoryFlash, sendFrame.EndProgramming, sendFrame.EndBootloader)
        {
        }

        public CUpdateFirmware02(string uuid, ReceiveFrame02_FE receiveFrame, SendFrame02_FE sendFrame)
            : this(uuid, receiveFrame, sendFrame.ClearMemoryFlash, sendFrame.AddressMemoryFlash,
                   sendFrame.DataMemoryFlash, sendFrame.EndProgramming, sendFrame.EndBootloader)
        {
        }

        public CUpdateFirmware02(string uuid, ReceiveFrame02_PH receiveFrame, SendFrame02_PH sendFrame)
            : this(uuid, receiveFrame, sendFrame.ClearMemoryFlash, sendFrame.AddressMemoryFlash,
                   sendFrame.DataMemoryFlash, sendFrame.EndProgramming, sendFrame.EndBootloader)
        {
        }

        public CUpdateFirmware02(string uuid, ReceiveFrame02_HA receiveFrame, SendFrame02_HA sendFrame)
            : this(uuid, receiveFrame, sendFrame.ClearMemoryFlash, sendFrame.AddressMemoryFlash,
                   sendFrame.DataMemoryFlash, sendFrame.EndProgramming, sendFrame.EndBootloader)
        {
        }

        public CUpdateFirmware02(string uuid, ReceiveFrame02_SF receiveFrame, SendFrame02_SF sendFrame)
            : this(uuid, receiveFrame, sendFrame.ClearMemoryFlash, sendFrame.AddressMemoryFlash,
                   sendFrame.DataMemoryFlash, sendFrame.EndProgramming, sendFrame.EndBootloader)
        {
        }

        /// <summary>
        /// Also takes the k20 and k26 pairs, which derive from these two.
        /// </summary>
        public CUpdateFirmware02(string uuid, ReceiveFrame02_SOLD receiveFrame, SendFrame02_SOLD sendFrame)
            : this(uuid, receiveFrame, sendFrame.ClearMemoryFlash, sendFrame.AddressMemoryFlash,
                   sendFrame.DataMemoryFlash, sendFrame.EndProgramming, sendFrame.EndBootloader)
        {
        }

        private CUpdateFirmware02(string uuid, ReceiveFrame receiveFrame,
                                  ClearMemoryFlashSender clearMemoryFlash,
                                  MemoryFlashSender addressMemoryFlash,
                                  MemoryFlashSender dataMemoryFlash,
                                  EndProgrammingSender endProgramming,
                                  EndBootloaderSender endBootloader)
        {
            _UUID = uuid;
            _clearMemoryFlash = clearMemoryFlash;
            _addressMemoryFlash = addressMemoryFlash;
            _dataMemoryFlash = dataMemoryFlash;
            _endProgramming = endProgramming;
            _endBootloader = endBootloader;

            // The receive frames raise these for the station's answers to 0x22..0x25.
            receiveFrame.ClearingFlashFinished += () => StepAnswered(Step.ClearFlash);
            receiveFrame.AddressMemoryFlashFinished += () => StepAnswered(Step.Address);
            receiveFrame.DataMemoryFlashFinished += () => StepAnswered(Step.Data);
            receiveFrame.EndProgFinished += () => StepAnswered(Step.EndProgramming);
        }
        #endregion

        #region Methods ...
        public bool IsUpdating
        {
            get { return _isUpdating; }
        }

        /// <summary>
        /// Share of the image the station has acknowledged, 0 to 100.
        /// </summary>
        public int GetUpdaterPogress()
        {
            return _progress;
        }

        /// <summary>
        /// Returns at once; the update runs on a background task. IsUpdating is already true on
        /// return, and a call made while an update runs is ignored.
        /// </summary>
        /// <param name="address">The station's device number, the target of the flash frames.</param>
        public void UpdateMicrosFirmware(int address, string sw, string hw, string protocol, string model, byte[] firmware)
        {
            lock (_lock)
            {
                if (_isUpdating)
                {
                    return;
                }
                _isUpdating = true;
                _progress = 0;
            }

            string firmwareName = model ?? "";
            byte[] image = firmware ?? new byte[0];
            Task.Run(() => UpdateProcess((byte)address, firmwareName, image));
        }

        private void UpdateProcess(byte address, string firmwareName, byte[] image)
        {
            try
            {
                // An empty image sends nothing.
                if (image.Length > 0 && FlashImage(address, firmwareName, image))
                {
                    _endBootloader(StationFrame.Priority.Hight);
                    Thread.Sleep(TIME_SEND_END_BOOTLOADER);
                }
            }
            catch (Exception)
            {
                // A failing send ends the update like a missing answer.
            }
            finally
            {
                _awaitedStep = Step.None;
                _isUpdating = false;
                UpdateMicroFirmwareFinishedEvent?.Invoke(_UUID);
            }
        }

        /// <summary>
        /// Clear, then address and data per block, then end of programming. Returns false at the
        /// first step that is not answered in time.
        /// </summary>
        private bool FlashImage(byte address, string firmwareName, byte[] image)
        {
            if (!SendAndWait(Step.ClearFlash, TIMEOUT_CLEAR_FLASH,
                    () => _clearMemoryFlash(firmwareName, address, StationFrame.Priority.Hight)))
            {
                return false;
            }

            for (int offset = 0; offset < image.Length; offset += BLOCK_SIZE)
            {
                int length = Math.Min(BLOCK_SIZE, image.Length - offset);
                byte[] block = new byte[length];
                Array.Copy(image, offset, block, 0, length);

                byte[] offsetBytes = new byte[]
                {
                    (byte)offset, (byte)(offset >> 8), (byte)(offset >> 16), (byte)(offset >> 24)
                };

                if (!SendAndWait(Step.Address, TIMEOUT_STEP,
                        () => _addressMemoryFlash(offsetBytes, address, StationFrame.Priority.Hight)))
                {
                    return false;
                }
                if (!SendAndWait(Step.Data, TIMEOUT_STEP,
                        () => _dataMemoryFlash(block, address, StationFrame.Priority.Hight)))
                {
                    return false;
                }

                // Raised only when the whole percentage rises.
                int progress = (int)((long)(offset + length) * 100 / image.Length);
                if (progress != _progress)
                {
                    _progress = progress;
                    ProgressChangedEvent?.Invoke(progress);
                }
            }

            return SendAndWait(Step.EndProgramming, TIMEOUT_STEP,
                    () => _endProgramming(address, StationFrame.Priority.Hight));
        }

        /// <summary>
        /// The awaited step is set before sending, so an answer that arrives before the wait starts
        /// is kept.
        /// </summary>
        private bool SendAndWait(Step step, int timeout, Action send)
        {
            _stepAnswered.Reset();
            _awaitedStep = step;
            send();
            bool answered = _stepAnswered.WaitOne(timeout);
            _awaitedStep = Step.None;
            return answered;
        }

        private void StepAnswered(Step step)
        {
            if (_awaitedStep == step)
            {
                _stepAnswered.Set();
            }
        }
        #endregion
    }
}
