using System;
using LannoTia.Shared.SerialPorts.Domain;
using LannoTia.Shared.SerialPorts.Application;
using System.Text;
using LannoTia.IO.Ports;
using MILEVIALib.Extensions;

namespace LannoTia.Stations.Application.Communication
{
    /// <summary>
    /// Talks to a station boot loader over serial using single-character commands with a checksum
    /// and terminator byte.
    /// </summary>
    internal class StationBootCom
    {
        const char ACK = 'S';

        const char VERSIONS_REQUEST = 'O';
        const char HARDWARE_HEADER = 'W';
        const char SOFTWARE_HEADER = 'V';
        const int HARDWARE_LENGTH = 8;
        const int SOFTWARE_LENGTH = 8;

        /// <summary>
        /// Read timeout in milliseconds for each boot loader response.
        /// </summary>
        const int RESPONSE_STATION_TIMEOUT = 50;

        const int MAX_RETRY_COMMAND = 10;

        public static bool LinkToBoot(SerialPort serialPort, ref string swVersion, ref string hwVersion)
        {
            SerialPortConfig serialPortConf = new SerialPortConfig();
            serialPortConf.BaudRate = 500000;
            serialPortConf.Parity = Parity.None;
            // set port and try
            SerialPortConfigurator.OpenPort(serialPort, serialPortConf);

            // Short timeout so each failed Read attempt ends quickly and the retry loop can go on.
            serialPort.ReadTimeout = RESPONSE_STATION_TIMEOUT;
            return ReadHWandSW(serialPort, ref swVersion, ref hwVersion);
        }

        public static bool ReadHWandSW(SerialPort serialPort, ref string swVersion, ref string hwVersion)
        {
            bool responseOk = false;

            // Hardware version is read before software, matching the order the boot loader sends
            // them.
            if (Read(HARDWARE_LENGTH, HARDWARE_HEADER, serialPort, ref hwVersion) &&
                Read(SOFTWARE_LENGTH, SOFTWARE_HEADER, serialPort, ref swVersion))
            {
                responseOk = true;
            }
            return responseOk;
        }

        public static bool Read(int strLength, char header, SerialPort serialPort, ref string version)
        {
            bool readok = false;
            int retry = MAX_RETRY_COMMAND;

            while (retry > 0)
            {
                retry--;
                try
                {
                    // read first char in port
                    byte headByte = (byte)serialPort.ReadByte();
                    // strLength payload bytes plus one trailing byte, read after the header.
                    int expectedBytes = strLength + 1;

                    byte[] dataBytes = SerialPortConfigurator.ReadBytesFromPort(serialPort, expectedBytes);

                    // Add header byte to data Bytes for check verification
                    byte[] dataNChk = new byte[(expectedBytes) + 1];
                    dataNChk[0] = Convert.ToByte(header);
                    // copy data bytes after the header
                    Buffer.BlockCopy(dataBytes, 0, dataNChk, 1, dataBytes.Length);

                    // Only the first seven characters are kept as the version text.
                    version = Encoding.ASCII.GetString(dataBytes).Left(7);
                    // verify byte header
                    readok = Convert.ToChar(headByte) == header && VerifyChk(dataNChk);
                    if (readok)
                    {
                        // send acknowledge
                        serialPort.Write(ACK.ToString());
                        break;
                    }
                }
                catch (Exception)
                {
                    readok = false;
                    // may be timeout responding
                }
            }
            return readok;
        }

        public static bool ReadAck(SerialPort serialPort)
        {
            // Any value other than ACK, so a timeout before a character is read gives false.
            char c = 'P';  // Random non defined char
            try
            {
                // search first no spacer
                do
                {
                    c = (char)serialPort.ReadChar();
                }
                while (c == ' ');
            }
            catch (Exception)
            {
                // may be timeout responding
            }

            return c == ACK;
        }

        public static bool ReadVersions(SerialPort serialPort, ref string swVersion, ref string hwVersion)
        {
            // The request itself is not acknowledged; the version replies act as the response.
            Write(VERSIONS_REQUEST.ToString(), serialPort, false);

            return ReadHWandSW(serialPort, ref swVersion, ref hwVersion);
        }

        public static bool Write(string str, SerialPort serialPort, bool ackResponse = true)
        {
            try
            {
                // transmit the packet
                byte[] dataBytes = Encoding.UTF8.GetBytes(str);   // convert to bytes
                // Frame layout: payload, checksum byte, then a 0x00 terminator.
                Array.Resize(ref dataBytes, dataBytes.Length + 2);
                dataBytes[dataBytes.Length - 2] = Convert.ToByte(CalculateChk(str));  // add checkSum
                dataBytes[dataBytes.Length - 1] = Convert.ToByte('\0');  // add 0x0 byte
                int retry = MAX_RETRY_COMMAND;
                bool written = false;
                while (retry > 0 && !written)
                {
                    serialPort.Write(dataBytes, 0, dataBytes.Length); // Write command to port
                    retry--;
                    written = !ackResponse || ReadAck(serialPort);
                }
                return written;
            }
            catch (Exception)
            {
                return false;
            }

        }

        public static int CalculateChk(string str)
        {
            int chk = 0;

            for (int i = 0; i < str.Length; i++)
            {
                chk += (byte)str[i];    // sum all bytes
            }
            // Example: "O" is 0x4F, the low byte stays 0x4F and OR 0x20 makes it 0x6F; a sum of
            // 0x105 gives 0x05 | 0x20 = 0x25. The OR keeps the byte out of the control-character
            // range.
            chk &= 0xFF;    // Use only low part
            chk |= 0x20;    // make true ascii

            return chk;
        }

        public static bool VerifyChk(byte[] dataBytes)
        {
            bool ok = false;
            if (dataBytes.Length != 0)
            {
                // Verify chkSum calculating chk and compare
                // The Chk value is contained in the least significant byte of the sum of all the bytes of the message (excluding the checksum byte)
                // making it true ascii
                int calcChkSum = 0;
                // The last byte is the checksum itself and is left out of the sum.
                for (int i = 0; i < dataBytes.Length - 1; i++)
                {
                    calcChkSum += dataBytes[i];
                }
                char chkSum = Convert.ToChar(((calcChkSum & 0xFF) | 0x20));
                // verify chk
                ok = Convert.ToChar(dataBytes[dataBytes.Length - 1]) == chkSum;
            }
            return ok;
        }
    }
}
