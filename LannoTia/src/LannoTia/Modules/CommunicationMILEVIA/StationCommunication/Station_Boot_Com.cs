/*
 * Runs a character-based boot exchange over a serial port. LinkToBoot opens the port at 500000
 * baud, then reads the hardware and software version replies; ReadVersions sends the 'O' request
 * before reading them. Every frame ends in a one-byte checksum computed by CalculateChk and
 * checked by VerifyChk. Valid replies are acknowledged with 'S', and both reading and writing
 * allow up to 20 attempts. Read, Write and ReadAck report failure as false rather than throwing.
 */
using LannoTia.Helpers.IO;
using LannoTia.IO.Ports;
using MILEVIALib.Extensions;
using System;
using System.Text;

namespace LannoTia.Modules.CommunicationMILEVIA.StationCommunication {

    internal class Station_Boot_Com {

        private const char ACK = 'S';
        private const char VERSIONS_REQUEST = 'O';
        private const char HARDWARE_HEADER = 'W';
        private const char SOFTWARE_HEADER = 'V';
        private const int HARDWARE_LENGTH = 32;
        private const int SOFTWARE_LENGTH = 32;
        private const int RESPONSE_STATION_TIMEOUT = 100;
        private const int MAX_RETRY_COMMAND = 20;



        public static bool LinkToBoot(SerialPort serialPort, ref string swVersion, ref string hwVersion) {

            var serialPortConfig = new SerialPortConfig() {
                BaudRate = 500000,
                Parity = Parity.None
            };
            MILEVIASerialPortHelper.OpenPort(serialPort, serialPortConfig);

            // Each ReadByte or ReadChar waits at most this timeout, which bounds every attempt in
            // Read and ReadAck.
            serialPort.ReadTimeout = RESPONSE_STATION_TIMEOUT;


            return ReadHWandSW(serialPort, ref swVersion, ref hwVersion);
        }

        public static bool ReadHWandSW(SerialPort serialPort,
                    ref string swVersion, ref string hwVersion) {

            bool success = false;

            // Hardware comes first, and the software reply is read only once the hardware reply
            // checks out, because && short-circuits.
            if (Read(HARDWARE_LENGTH, HARDWARE_HEADER, serialPort,
                              ref hwVersion)
                && Read(SOFTWARE_LENGTH, SOFTWARE_HEADER, serialPort,
                                  ref swVersion))
                success = true;

            return success;
        }

        /// <summary>
        /// Each attempt reads one header byte, then strLength + 1 further bytes (text plus
        /// checksum). A read timeout or a bad check just consumes one of the 20 attempts.
        /// </summary>
        public static bool Read(int strLength, char header, SerialPort serialPort,
                  ref string version) {

            bool success = false;
            int retryCounter = MAX_RETRY_COMMAND;

            while (retryCounter > 0) {
                retryCounter--;
                try {
                    // Read header 
                    var resp = (byte)serialPort.ReadByte();

                    // Read the rest of the buffer
					int responseLength = strLength + 1;
					var response = MILEVIASerialPortHelper.ReadBytesFromPort(serialPort, responseLength);
                    // The checksum covers the header, so the expected header is placed in front of
                    // the payload. For a 32-character reply this array is 34 bytes: header, 32
                    // characters, checksum.
                    byte[] bytesWithHeader = new byte[responseLength + 1];
                    bytesWithHeader[0] = Convert.ToByte(header);
                    Buffer.BlockCopy(response, 0, bytesWithHeader, 1, response.Length);

                    // version is assigned on every attempt, including one that then fails the
                    // header or checksum check.
                    version = Encoding.ASCII.GetString(response).Left(7);

                    // Check
                    success = Convert.ToChar(resp) == header
                              && VerifyChk(bytesWithHeader);

                    if (success) {
                        serialPort.Write(ACK.ToString());
                        break;
                    }
                }
                catch (Exception) {
                    success = false;
                }
            }

            return success;
        }

        public static bool ReadAck(SerialPort serialPort) {

            // Starts as 'P', which is not ACK, so a timeout or read error makes the method return
            // false.
            char ack = 'P';

            try {
                ack = (char)serialPort.ReadChar();
            }
            catch (Exception exception) {
                Console.WriteLine(exception.Message);
            }

            return ack == ACK;
        }

        public static bool ReadVersions(SerialPort serialPort,
                  ref string swVersion, ref string hwVersion) {

            // Request SW and HW versions
            Write(VERSIONS_REQUEST.ToString(), serialPort, false);

            // Read SW and HW
            return ReadHWandSW(serialPort, ref swVersion, ref hwVersion);
        }

        public static bool Write(string str, SerialPort serialPort,
                    bool ackResponse = true) {

            try {


                // The frame sent is the text, its checksum byte and a trailing zero byte; for
                // example, "O" becomes 0x4F, 0x6F, 0x00.
                byte[] buffer = Encoding.UTF8.GetBytes((string)str);

                Array.Resize(ref buffer, buffer.Length + 2);
                buffer[buffer.Length - 2] =
                           Convert.ToByte(CalculateChk(str));
                buffer[buffer.Length - 1] = Convert.ToByte('\0');

                int retryCounter = MAX_RETRY_COMMAND;
                while (retryCounter > 0) {
                    serialPort.Write(buffer, 0, buffer.Length);
                    retryCounter--;

                    // With ackResponse false the frame is written once. Otherwise it is resent
                    // until ReadAck sees 'S' or 20 writes have been made.
                    if (!ackResponse || ReadAck(serialPort))
                        break;
                }
                return retryCounter > 0;
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Sums the character codes, keeps the low byte and sets bit 0x20. For "O" (0x4F) that
        /// gives 0x4F | 0x20 = 0x6F.
        /// </summary>
        public static int CalculateChk(String str) {

            var chk = 0;
            for (int i = 0; i < str.Length; i++)
                chk += str[i];

            chk &= 0xff;
            chk |= 0x20;

            return chk;
        }

        /// <summary>
        /// Recomputes the CalculateChk rule over every byte but the last and compares the result
        /// with the last byte. An empty array is invalid.
        /// </summary>
        public static bool VerifyChk(byte[] dataBytes) {

            bool valid = false;
            if (dataBytes.Length > 0) {
                int chk = 0;
                for (int i = 0; i < dataBytes.Length - 1; i++)
                    chk += dataBytes[i];

                var calculedChk = Convert.ToChar((chk & 0xff) | 0x20);
                valid = (Convert.ToChar(dataBytes[dataBytes.Length - 1])
                        == calculedChk);
            }

            return valid;
        }

    }

}
