/*
 * Adapts a MILEVIASerialPort to IPhysical. Each DataReceived notification from the port drains the
 * pending bytes into one frame-sized chunk and raises DataReceived with it. Write failures, name
 * lookup failures and read errors all end in ErrorConnect. Dispose releases the port and removes
 * its name from SerialsPortsOpened.
 */
using LannoTia.Helpers.IO;
using EvsaTix.Station;
using System;

namespace LannoTia.Modules.CommunicationMILEVIA.Physical {

    internal class UsbPhysical : IPhysical {

        private readonly MILEVIASerialPort _serialPort; 

        public UsbPhysical(MILEVIASerialPort serialPort) {
            _serialPort = serialPort;
            _serialPort.DataReceived += On_ReceiveData;
        }

        public override void Dispose() {

            // The name is read before disposal and the registry entry is removed in finally, so it
            // is cleared even when Dispose throws. A null port yields an empty name.
            var port = string.Empty;
            try {
                port = _serialPort?.PortName ?? string.Empty;
                _serialPort.Dispose();
            }
            catch (Exception) {
            }
            finally {
                SerialsPortsOpened.Instance.Remove(port);
            }

        }
        public override SearchMode Mode() {

            return SearchMode.USB;
        }

        public override string COMName() {

            string portName = "";

            if (_serialPort != null) {
                try {
                    portName = _serialPort.PortName;
                }
                catch (Exception) {
                    ErrorConnectEvent?.Invoke();
                }
            }

            return portName;
        }

        public override string COMType() {
            return "U";
        }

        public override void SendData(byte[] Data) {

            try {
                _serialPort.Write(Data);

            }
            catch (Exception) {
                ErrorConnectEvent?.Invoke();
            }

        }

        private void On_ReceiveData() {

            byte[] Data = null;

			int bytesCount = 0;

			try {

                // Holds at most 527 bytes: the loop breaks once bytesCount exceeds 526, so the
                // 527th byte is the last stored and anything beyond stays unread in the port.
                byte[] buffer = new byte[527];

                bytesCount = 0;

                while (_serialPort.BytesToRead != 0) {

                    buffer[bytesCount] = Convert.ToByte(_serialPort.ReadByte());
                    bytesCount++;

                    if (bytesCount > MAX_FRAME_LENGTH)
                        break;

                }

                if (bytesCount > 0)
                {

                    // Trimmed to the bytes actually read; for example, 10 pending bytes give a
                    // 10-byte array.
                    Data = new byte[bytesCount];

                    Array.Copy(buffer, Data, bytesCount);

                    DataReceivedEvent?.Invoke(ref Data);

                }


            }

            catch (Exception ) {
                ErrorConnectEvent?.Invoke();



            }

        }

    }

}
