/*
 * Wraps a LannoTia serial port, passing its settings straight through, and adds a background poll
 * that turns waiting input into a parameterless DataReceived event. Open starts the poll on a pool
 * task. Every 10 ms the poll checks BytesToRead and raises DataReceived whenever bytes are
 * waiting, so a subscriber is expected to drain them with ReadBytes or ReadByte. An exception
 * during a check goes to ErrorReceived as its message text, and the loop carries on. Dispose
 * clears the flag that keeps the loop running, then closes and disposes the port.
 */
using LannoTia.IO.Ports;
using StationsMILEVIA;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using System;

namespace LannoTia.Helpers.IO
{
    public class MILEVIASerialPort
    {
        public delegate void DataReceivedEventHandler();
        public event DataReceivedEventHandler DataReceived;

        public delegate void ErrorReceivedEventHandler(string message);
        public event ErrorReceivedEventHandler ErrorReceived;

        /// <summary>
        /// The polling loop reads this on every pass; Open sets it and Dispose clears it, so the
        /// loop ends at its next check after Dispose.
        /// </summary>
        private bool _isAliveWorkerProcessDataReceived = false;

        public SerialPort _serialPort;

        public MILEVIASerialPort(SerialPort serialPort)
        {
            this._serialPort = serialPort;
        }

        public void Dispose()
        {
            _isAliveWorkerProcessDataReceived = false;

            _serialPort?.Close();
            _serialPort?.Dispose();
        }
        public string PortName
        {
            get { return _serialPort.PortName; }
            set { _serialPort.PortName = value; }
        }
        public int BaudRate
        {
            get { return _serialPort.BaudRate; }
            set { _serialPort.BaudRate = value; }
        }

        public int DataBits
        {
            get { return _serialPort.DataBits; }
            set { _serialPort.DataBits = value; }
        }

        public Encoding Encoding
        {
            get { return _serialPort.Encoding; }
            set { _serialPort.Encoding = value; }
        }

        public Handshake Handshake
        {
            get { return _serialPort.Handshake; }
            set { _serialPort.Handshake = value; }
        }

        public Parity Parity
        {
            get { return _serialPort.Parity; }
            set { _serialPort.Parity = value; }
        }

        public StopBits StopBits
        {
            get { return _serialPort.StopBits; }
            set { _serialPort.StopBits = value; }
        }

        public int ReadTimeout
        {
            get { return _serialPort.ReadTimeout; }
            set { _serialPort.ReadTimeout = value; }
        }

        public int ReadBufferSize
        {
            get { return _serialPort.ReadBufferSize; }
            set { _serialPort.ReadBufferSize = value; }
        }
        public int WriteBufferSize
        {
            get { return _serialPort.WriteBufferSize; }
            set { _serialPort.WriteBufferSize = value; }
        }

        public int BytesToRead
        {
            get { return _serialPort.BytesToRead; }
        }

        /// <summary>
        /// The flag is set before the task starts because the loop exits at once if it finds the
        /// flag false.
        /// </summary>
        public void Open(SerialPortConfig serialPortConfig)
        {
            _isAliveWorkerProcessDataReceived = true;

            Task.Run(new Action(ProcessDataReceived));
        }

        public int ReadByte()
        {
            return _serialPort.ReadByte();
        }

        /// <summary>
        /// Reads one byte at a time until no input is waiting or iMaxBuffer bytes have been taken.
        /// With 700 bytes waiting and the default of 512, it returns 512 and leaves 188, which the
        /// next poll reports again; with iMaxBuffer 0 it returns an empty array.
        /// </summary>
        public byte[] ReadBytes(int iMaxBuffer = 512)
        {
            List<byte> bytes = new List<byte>();

            for (int i = 0; this.BytesToRead > 0 && i < iMaxBuffer; i++)
            {
                bytes.Add((byte)this.ReadByte());
            }

            return bytes.ToArray();
        }

        public void Write(byte[] _bytes)
        {
            _serialPort.Write(_bytes, 0, _bytes.Length);
        }

        private void ProcessDataReceived()
        {
            while (_isAliveWorkerProcessDataReceived)
            {
                try
                {
                    if (_serialPort.BytesToRead > 0)
                    {
                        DataReceived?.Invoke();
                    }
                }
                catch (Exception ex)
                {
                    ErrorReceived?.Invoke(ex.Message);
                }

                // Without this pause the loop would spin on BytesToRead; it also sets how often
                // DataReceived repeats while input stays unread.
                Thread.Sleep(10);
            }
        }
    }
}
