using System;

using LannoTia.Search.Domain;

using LannoTia.Shared.SerialPorts.Domain;
using LannoTia.Shared.SerialPorts.Infrastructure.Repositories;

using LannoTia.Stations.Domain.Communication;

namespace LannoTia.Stations.Infrastructure.Communication.PhysicalChannels
{
    /// <summary>
    /// Serial channel. Port errors are reported through ErrorConnect, never thrown to the caller.
    /// </summary>
    internal class PhysicalChannelUsb : IPhysicalChannel
    {
        #region ATRIBUTES
        /// <summary>
        /// Serial Port object
        /// </summary>
        private readonly MILEVIASerialPort _serialPort;
        #endregion

        #region CONSTRUCTOR_DISPOSE
        public PhysicalChannelUsb(MILEVIASerialPort serialPort)
        {
            _serialPort = serialPort;

            _serialPort.DataReceived += On_ReceiveData;
        }

        /// <summary>
        /// Errors while disposing are swallowed. The entry is removed in finally, so the port
        /// leaves the in-use list even when disposing throws.
        /// </summary>
        public override void Dispose()
        {
            // Closing serial and cleanning port object
            string COM = string.Empty;
            try
            {
                COM = _serialPort?.PortName ?? string.Empty;

                // Dispose the serial port
                _serialPort.Dispose();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Removing entry from open serial ports
                SerialsPortsOpenedRepository.Instance.Remove(COM);
            }
        }
        #endregion

        #region GETTERS
        public override SearchMode Mode() => SearchMode.USB;

        public override string COMName()
        {
            string information = "";

            if(_serialPort != null)
            {
                try
                {
                    information = _serialPort.PortName;
                }
                catch (Exception)
                {
                    ErrorConnectEvent?.Invoke();
                }
            }

            return information;            
        }

        public override string COMType() => "U";
        #endregion

        #region SEND_RECEIVE_DATA
        /// <summary>
        /// Sends the transfered data through the communication module
        /// </summary>
        /// <param name="Data">Sended data</param>
        public override void SendData(byte[] Data)
        {
            try
            {
                _serialPort.Write(Data);
            }
            catch (Exception)
            {
                ErrorConnectEvent?.Invoke();
            }
        }

        /// <summary>
        /// Called when a receive task finishes because a resource is busy. Notifies the upper layers that data is received.
        /// </summary>
        private void On_ReceiveData()
        {
            byte[] Datos = null;
            int Tamano = 0;

            try
            {
                // The loop can store up to MAX_FRAME_LENGTH + 1 bytes before it breaks, so this
                // 527-byte buffer requires MAX_FRAME_LENGTH to be at most 526. Bytes past the cut
                // remain unread in the port.
                byte[] Buffer = new byte[527];
                Tamano = 0;

                // Receive while have data available
                while (_serialPort.BytesToRead != 0)
                {
                    Buffer[Tamano] = Convert.ToByte(_serialPort.ReadByte());
                    Tamano++;

                    // If we ever have too much data
                    if (Tamano > MAX_FRAME_LENGTH)
                    {
                        break; // stop reading
                    }
                }

                // No event is raised when nothing was read.
                if (Tamano > 0)
                {
                    // create new array with received data
                    Datos = new byte[Tamano];
                    Array.Copy(Buffer, Datos, Tamano);

                    // event
                    DataReceivedEvent?.Invoke(ref Datos);
                }
            }
            catch (Exception)
            {
                // Any read failure, including an index outside the buffer, is reported as a
                // connection error.
                ErrorConnectEvent?.Invoke();
            }
        }
        #endregion
    }
}
