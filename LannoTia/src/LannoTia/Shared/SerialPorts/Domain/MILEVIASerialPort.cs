/*
 * Wraps a SerialPort so that incoming data is announced by polling rather than by the port's own
 * event. Open starts a background loop that checks BytesToRead every 20 ms and raises
 * DataReceived, and subscribers then pull the bytes with ReadBytes or ReadByte. Exceptions thrown
 * while polling reach ErrorReceived as their message text. The line-setting properties read and
 * write straight through to the wrapped port. Dispose stops the loop by clearing the shared flag,
 * then closes and disposes the port.
 */
using System;
using System.Collections.Generic;
using LannoTia.IO.Ports;
using System.Text;
using System.Threading.Tasks;

namespace LannoTia.Shared.SerialPorts.Domain
{
    class MILEVIASerialPort
    {
        #region Atributs
        /// <summary>
        /// Every property, read and write below goes straight to this port; being public, other
        /// code can reach the same instance.
        /// </summary>
        public SerialPort _serialPort;
        /// <summary>
        /// Keeps the polling loop alive; Open sets it, Dispose clears it, and the loop reads it on
        /// each pass.
        /// </summary>
        private bool _isAliveWorkerProcessDataReceived;
        #endregion

        #region Events
        // Events...
        public delegate void DataReceivedEventHandler();
        public delegate void ErrorReceivedEventHandler(string message);

        // From self event...
        private DataReceivedEventHandler DataReceivedEvent;
        private ErrorReceivedEventHandler ErrorReceivedEvent;

        #region DataReceived
        public event DataReceivedEventHandler DataReceived
        {
            add
            {
                DataReceivedEvent += value;
            }
            remove
            {
                DataReceivedEvent -= value;
            }
        }
        #endregion

        #region ErrorReceived
        public event ErrorReceivedEventHandler ErrorReceived
        {
            add
            {
                ErrorReceivedEvent += value;
            }
            remove
            {
                ErrorReceivedEvent -= value;
            }
        }
        #endregion
        #endregion

        #region Constructors
        public MILEVIASerialPort(SerialPort serialPort)
        {
            _serialPort = serialPort;
        }
        #endregion
        #region Public functions
        /// <summary>
        /// Clearing the flag first lets the loop leave at its next check; the null-conditional
        /// calls skip closing when no port was given.
        /// </summary>
        public void Dispose()
        {
            _isAliveWorkerProcessDataReceived = false;
            _serialPort?.Close();
            _serialPort?.Dispose();
        }

        public string PortName
        {
            get
            {
                return _serialPort.PortName;
            }
            set
            {
                _serialPort.PortName = value;
            }
        }
        public int BaudRate
        {
            get
            {
                return _serialPort.BaudRate;
            }
            set
            {
                _serialPort.BaudRate = value;
            }
        }
        public int DataBits
        {
            get
            {
                return _serialPort.DataBits;
            }
            set
            {
                _serialPort.DataBits = value;
            }
        }
        public Encoding Encoding
        {
            get
            {
                return _serialPort.Encoding;
            }
            set
            {
                _serialPort.Encoding = value;
            }
        }
        public Handshake Handshake
        {
            get
            {
                return _serialPort.Handshake;
            }
            set
            {
                _serialPort.Handshake = value;
            }
        }
        public Parity Parity
        {
            get
            {
                return _serialPort.Parity;
            }
            set
            {
                _serialPort.Parity = value;
            }
        }
        public StopBits StopBits
        {
            get
            {
                return _serialPort.StopBits;
            }
            set
            {
                _serialPort.StopBits = value;
            }
        }
        public int ReadTimeout
        {
            get
            {
                return _serialPort.ReadTimeout;
            }
            set
            {
                _serialPort.ReadTimeout = value;
            }
        }
        public int ReadBufferSize
        {
            get
            {
                return _serialPort.ReadBufferSize;
            }
            set
            {
                _serialPort.ReadBufferSize = value;
            }
        }
        public int WriteBufferSize
        {
            get
            {
                return _serialPort.WriteBufferSize;
            }
            set
            {
                _serialPort.WriteBufferSize = value;
            }
        }
        public int BytesToRead { get
            {
                return _serialPort.BytesToRead;
            } 
        }

        /// <summary>
        /// Sets the flag and starts ProcessDataReceived on a pool thread, then returns at once.
        /// </summary>
        public void Open()
        {
            _isAliveWorkerProcessDataReceived = true;
            Task.Run(() => { ProcessDataReceived(); });
        }

        public int ReadByte()
        {
            return _serialPort.ReadByte();
        }

        /// <summary>
        /// Takes up to iMaxBuffer bytes that are already waiting, without waiting for more: with
        /// 700 bytes waiting and the default 512 it returns 512 and leaves 188 for the next
        /// DataReceived; with none waiting it returns an empty array.
        /// </summary>
        public byte[] ReadBytes(int iMaxBuffer = 512)
        {
            List<byte> byteReaded = new List<byte>();

            for (int i = 0; BytesToRead > 0 && i < iMaxBuffer; i++)
            {
                byteReaded.Add((byte)ReadByte());
            }

            return byteReaded.ToArray();
        }

        public void Write(byte[] _bytes)
        {
            _serialPort.Write(_bytes, 0, _bytes.Length);
        }
        #endregion
        #region Private functions
        /// <summary>
        /// While bytes remain unread, DataReceived fires on every 20 ms pass, so a handler that
        /// doesn't drain the port is called again; handlers run on this thread, so a slow one
        /// delays the next check.
        /// </summary>
        private void ProcessDataReceived()
        {
            while (_isAliveWorkerProcessDataReceived)
            {
                try
                {
                    if (_serialPort.BytesToRead > 0)
                    {
                        DataReceivedEvent?.Invoke();
                    }
                }
                catch (Exception ex)
                {
                    // Errors don't end the loop; only the message text reaches subscribers, and
                    // with none subscribed it is dropped.
                    ErrorReceivedEvent?.Invoke(ex.Message);
                }
                System.Threading.Thread.Sleep(20);
            }
        }

        #endregion

    }
}
