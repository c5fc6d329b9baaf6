/*
 * Lists serial ports and wraps System.IO.Ports.SerialPort behind the IPort interface.
 * WindowsSerialPortProvider takes the names from SerialPort.GetPortNames, trims COM names, and
 * wraps each one in a UsbSerialPort that is not yet open. UsbSerialPort passes settings to one
 * inner SerialPort and converts enums by their numeric value. It adds a byte queue that ReadByte
 * fills in bulk and that BytesToRead, ReadChar and DiscardInBuffer also use. The inner port's
 * events reach subscribers only after Open has hooked them.
 */
using System;
using LannoTia.IO.Ports;

using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SerialPort = System.IO.Ports.SerialPort;

namespace SerialPortProviders
{
    /// <summary>
    /// Returns a fresh array of port wrappers on each call, so settings made on earlier results are
    /// not carried over.
    /// </summary>
    public class WindowsSerialPortProvider : IPortProvider
    {
        public IPort[] GetPorts()
        {
            List<IPort> ports = new List<IPort>();
            ports.AddRange(SerialPort.GetPortNames().Select(x =>
            {
                // Keeps only "COM" and the digits that follow, so "COM12abc" becomes "COM12". A
                // name that does not start with COM, such as "/dev/ttyUSB0", fails the match and
                // stays as it is.
                var m = Regex.Match(x, "^COM([0-9]*)");
                x = m.Success ? m.Value : x;
                return x;
            }).Select(x => new UsbSerialPort
            {
                PortName = x
            })
                );

            return ports.ToArray();
        }
    }

    public class UsbSerialPort : IPort
    {
        public delegate void SerialDataReceivedEventHandler();

        public delegate void SerialErrorReceivedEventHandler();

        private SerialPort _port = new SerialPort();

        public int BaudRate
        {
            get => _port.BaudRate;
            set
            {
                _port.BaudRate = value;
            }
        }

        /// <summary>
        /// Bytes already taken from the port by ReadByte and not yet handed out.
        /// </summary>
        private readonly Queue<byte> _received = new Queue<byte>();

        /// <summary>
        /// Counts bytes already moved into the queue as well as those still in the driver, so
        /// callers polling this value do not miss bytes that ReadByte has taken but not yet
        /// returned.
        /// </summary>
        public int BytesToRead => _received.Count + _port.BytesToRead;

        public int DataBits
        {
            get => _port.DataBits;
            set
            {
                _port.DataBits = value;
            }
        }

        public Encoding Encoding
        {
            get => _port.Encoding;
            set
            {
                _port.Encoding = value;
            }
        }

        public LannoTia.IO.Ports.Handshake Handshake
        {
            // This enum conversion and the ones for Parity and StopBits depend on the LannoTia
            // enums having the same numeric values as the System.IO.Ports enums.
            get => (LannoTia.IO.Ports.Handshake)_port.Handshake;
            set
            {
                _port.Handshake = (System.IO.Ports.Handshake)value;
            }
        }

        public bool IsOpen => _port.IsOpen;

        public LannoTia.IO.Ports.Parity Parity
        {
            get => (LannoTia.IO.Ports.Parity)_port.Parity;
            set
            {
                _port.Parity = (System.IO.Ports.Parity)value;
            }
        }

        public string PortName
        {
            get => _port.PortName;
            set
            {
                _port.PortName = value;
          }
        }

        public int ReadBufferSize
        {
            get => _port.ReadBufferSize;
            set
            {

                _port.ReadBufferSize = value;
            }
        }

        public int ReadTimeout
        {
            get => _port.ReadTimeout;
            set
            {
                _port.ReadTimeout = value;
            }
        }

        public LannoTia.IO.Ports.StopBits StopBits
        {
            get => (LannoTia.IO.Ports.StopBits)_port.StopBits;
            set
            {
                _port.StopBits = (System.IO.Ports.StopBits)value;
            }
        }

        public int WriteBufferSize
        {
            get => _port.WriteBufferSize;
            set
            {
                _port.WriteBufferSize = value;
            }
        }

        /// <summary>
        /// The public events below only add and remove handlers here. Open connects this private
        /// field to the inner port.
        /// </summary>
        private event LannoTia.IO.Ports.SerialDataReceivedEventHandler DataReceivedEvent;

        public event LannoTia.IO.Ports.SerialDataReceivedEventHandler DataReceived
        {
            add { DataReceivedEvent += value; }
            remove { DataReceivedEvent -= value; }
        }

        private event SerialErrorReceivedEventHandler ErrorReceivedEvent;

        public event SerialErrorReceivedEventHandler ErrorReceived
        {
            add { ErrorReceivedEvent += value; }
            remove { ErrorReceivedEvent -= value; }
        }

        public void Close()
        {
            _port.Close();
        }

        public void DiscardInBuffer()
        {
            // Clears the queue as well as the driver buffer. Otherwise bytes that ReadByte has
            // already taken would still be handed out after a discard.
            _received.Clear();
            _port.DiscardInBuffer();
        }

        public void DiscardOutBuffer()
        {
            _port.DiscardOutBuffer();
        }

        public void Open()
        {
            // SerialPort raises these events on a secondary thread, so subscribers must not touch
            // UI or unsynchronized state directly. The event type is forwarded with each
            // notification.
            _port.DataReceived += (sender, e) =>
            {
                // The event type is cast through int, so its numeric value must match the LannoTia
                // SerialData value.
                DataReceivedEvent?.Invoke(this, new LannoTia.IO.Ports.SerialDataReceivedEventArgs((LannoTia.IO.Ports.SerialData)(int)e.EventType));
            };

            _port.ErrorReceived += (sender, e) =>
            {
                ErrorReceivedEvent?.Invoke();
            };

            // The handlers are attached before the port opens, so data that arrives right after
            // opening is still forwarded.
            _port.Open();
        }

        /// <summary>
        /// On Linux each read of the port costs about a millisecond, which a station's continuous
        /// stream outruns when read a byte at a time, so one read takes every byte waiting.
        /// </summary>
        public int ReadByte()
        {
            if (_received.Count == 0)
            {
                // The buffer has at least one byte, so when nothing is waiting, Read blocks until
                // a byte arrives or ReadTimeout passes. For example, with 5 bytes waiting, one
                // Read takes all 5, this call returns the first, and the next four calls are
                // served from the queue.
                byte[] buffer = new byte[Math.Max(1, _port.BytesToRead)];
                int count = _port.Read(buffer, 0, buffer.Length);
                for (int i = 0; i < count; i++)
                    _received.Enqueue(buffer[i]);
            }
            return _received.Dequeue();
        }

        /// <summary>
        /// A byte that ReadByte has already taken comes first, as one character. Otherwise this
        /// decodes using Encoding, so a multi-byte character can take several bytes from the
        /// input buffer.
        /// </summary>
        public int ReadChar()
        {
            return _received.Count > 0 ? _received.Dequeue() : _port.ReadChar();
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            // Writes go straight to the port. Only reads go through the queue.
            _port.Write(buffer, offset, count);
        }

        public void Write(string text)
        {
            _port.Write(text);
        }
    }
}
