using System;
using System.Text;
using LannoTia.IO.Ports;
using LannoTia.Stations.Application.Communication;
using MILEVIALib.Security;

namespace LannoTia.Stations.Application.UpdateFirmware
{
    /// <summary>
    /// Writes a firmware image to a station boot loader that is already linked (StationBootCom
    /// LinkToBoot or ReadVersions has run on the port). Every line is ASCII text sent with
    /// StationBootCom.Write, which adds the checksum byte ((sum of the text bytes AND 0xFF) OR
    /// 0x20) and a NUL. The boot loader answers each good line with 'S'. A line without 'S' within
    /// ACK_TIMEOUT is sent again, up to 10 times in all, so the boot loader must accept a repeated
    /// line. The lines, in order:
    /// <code>
    /// F&lt;sw&gt;:&lt;hw&gt;:&lt;LLLLLLLL&gt;    start: new software version, hardware version, image length
    /// D&lt;OOOOOOOO&gt;:&lt;HH..HH&gt;      data: offset of the line's first byte, then LINE_BYTES (32) bytes
    ///                             as two hex digits each; only the last line may be shorter
    /// E&lt;CCCC&gt;                    end: CRC-16/XMODEM of the whole image
    /// </code>
    /// Numbers are upper-case hex with a fixed width (8 digits for lengths and offsets, 4 for the
    /// CRC). The image is the raw bytes of UpdateStationData.Firmware, from offset 0. The boot
    /// loader answers the end line with 'S' only when the CRC matches the image it was sent; the
    /// update then counts as done and the boot loader starts the new firmware. A line that is never
    /// answered ends the update.
    /// </summary>
    internal class CUpdateFirmwareBoot
    {
        #region Vars ...
        #region Constants ...
        private const char START_HEADER = 'F';
        private const char DATA_HEADER = 'D';
        private const char END_HEADER = 'E';
        private const char SEPARATOR = ':';

        /// <summary>
        /// Image bytes per data line: 32 bytes give 1 + 8 + 1 + 64 = 74 characters.
        /// </summary>
        private const int LINE_BYTES = 32;

        /// <summary>
        /// Read time-out, in milliseconds, for each 'S' during the update. The link's own 50 ms
        /// leaves the boot loader no time to erase on the start line.
        /// </summary>
        private const int ACK_TIMEOUT = 1000;
        #endregion

        #region Events ...
        public delegate void ProgressChangedEventHandler();
        public event ProgressChangedEventHandler ProgressChanged
        {
            add { ProgressChangedEvent += value; }
            remove { ProgressChangedEvent -= value; }
        }
        private ProgressChangedEventHandler ProgressChangedEvent;
        #endregion

        #region Vars:Private ...
        private readonly object _lock = new object();
        private volatile bool _isUpdating;
        private volatile int _progress;
        #endregion
        #endregion

        #region Constructor ...
        public CUpdateFirmwareBoot()
        {
        }
        #endregion

        #region Methods ...
        public bool IsUpdating
        {
            get { return _isUpdating; }
        }

        /// <summary>
        /// Share of the lines acknowledged, 0 to 100. It reaches 100 only when the end line is.
        /// </summary>
        public int GetUpdaterPogress()
        {
            return _progress;
        }

        /// <summary>
        /// Blocks until the image is written or a line goes unanswered. A call made while an update
        /// runs returns at once; an empty image or a missing port sends nothing.
        /// </summary>
        public void UpdateFirmware(SerialPort port, string sw, string hw, byte[] firmware)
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

            try
            {
                if (port != null && firmware != null && firmware.Length > 0)
                {
                    int readTimeout = port.ReadTimeout;
                    port.ReadTimeout = ACK_TIMEOUT;
                    try
                    {
                        // Drops what the boot loader sent before, such as an answer to a version
                        // poll, so it is not read as an acknowledgement.
                        port.DiscardInBuffer();
                        SendImage(port, sw ?? "", hw ?? "", firmware);
                    }
                    finally
                    {
                        port.ReadTimeout = readTimeout;
                    }
                }
            }
            catch (Exception)
            {
                // A closed or lost port ends the update like an unanswered line.
            }
            finally
            {
                _isUpdating = false;
            }
        }

        /// <summary>
        /// Returns false at the first line that is not acknowledged.
        /// </summary>
        private bool SendImage(SerialPort port, string sw, string hw, byte[] firmware)
        {
            int dataLines = (firmware.Length + LINE_BYTES - 1) / LINE_BYTES;
            int totalLines = dataLines + 2;
            int linesSent = 0;

            string startLine = START_HEADER + sw + SEPARATOR + hw + SEPARATOR + firmware.Length.ToString("X8");
            if (!SendLine(startLine, port, ++linesSent, totalLines))
            {
                return false;
            }

            for (int offset = 0; offset < firmware.Length; offset += LINE_BYTES)
            {
                int length = Math.Min(LINE_BYTES, firmware.Length - offset);
                var dataLine = new StringBuilder(1 + 8 + 1 + 2 * length);
                dataLine.Append(DATA_HEADER);
                dataLine.Append(offset.ToString("X8"));
                dataLine.Append(SEPARATOR);
                dataLine.Append(Convert.ToHexString(firmware, offset, length));

                if (!SendLine(dataLine.ToString(), port, ++linesSent, totalLines))
                {
                    return false;
                }
            }

            string endLine = END_HEADER + CRC16_CCITT_XModem.ComputeChecksum(firmware).ToString("X4");
            return SendLine(endLine, port, ++linesSent, totalLines);
        }

        /// <summary>
        /// Progress moves and ProgressChanged is raised only for an acknowledged line.
        /// </summary>
        private bool SendLine(string line, SerialPort port, int lineNumber, int totalLines)
        {
            if (!StationBootCom.Write(line, port))
            {
                return false;
            }

            _progress = (int)((long)lineNumber * 100 / totalLines);
            ProgressChangedEvent?.Invoke();
            return true;
        }
        #endregion
    }
}
