/*
 * Implements IPort by forwarding every property, every method and the DataReceived event to
 * another IPort held in PDelegate. The target can be given at construction or set later, and a
 * subclass can swap it, as SerialPort does when its name changes. Until a target is set, any
 * member that reaches PDelegate throws NotImplementedException. A PortDelegate built with the
 * parameterless constructor therefore needs PDelegate assigned before use.
 */
using System.Text;

namespace LannoTia.IO.Ports
{
    public class PortDelegate : IPort
    {
        private IPort _pDelegate = null;

        public PortDelegate()
        {
        }

        public PortDelegate(IPort d)
        {
            this.PDelegate = d;
        }

        /// <summary>
        /// Each property below reads and writes the target's value directly and nothing is cached
        /// here, so after PDelegate is swapped the values seen are the new port's.
        /// </summary>
        public int BaudRate
        {
            get
            {
                return PDelegate.BaudRate;
            }
            set
            {
                PDelegate.BaudRate = value;
            }
        }

        public int BytesToRead
        {
            get
            {
                return PDelegate.BytesToRead;
            }
        }

        public int DataBits
        {
            get
            {
                return PDelegate.DataBits;
            }
            set
            {
                PDelegate.DataBits = value;
            }
        }

        public Encoding Encoding
        {
            get
            {
                return PDelegate.Encoding;
            }
            set
            {
                PDelegate.Encoding = value;
            }
        }

        public Handshake Handshake
        {
            get
            {
                return PDelegate.Handshake;
            }
            set
            {
                PDelegate.Handshake = value;
            }
        }

        public bool IsOpen
        {
            get
            {
                return PDelegate.IsOpen;
            }
        }

        public Parity Parity
        {
            get
            {
                return PDelegate.Parity;
            }
            set
            {
                PDelegate.Parity = value;
            }
        }

        /// <summary>
        /// Virtual so that a subclass can turn a name change into a change of target port instead
        /// of renaming the current one.
        /// </summary>
        public virtual string PortName
        {
            get
            {
                return PDelegate.PortName;
            }
            set
            {
                PDelegate.PortName = value;
            }
        }

        public int ReadBufferSize
        {
            get
            {
                return PDelegate.ReadBufferSize;
            }
            set
            {
                PDelegate.ReadBufferSize = value;
            }
        }

        public int ReadTimeout
        {
            get
            {
                return PDelegate.ReadTimeout;
            }
            set
            {
                PDelegate.ReadTimeout = value;
            }
        }

        public StopBits StopBits
        {
            get
            {
                return PDelegate.StopBits;
            }
            set
            {
                PDelegate.StopBits = value;
            }
        }

        public int WriteBufferSize
        {
            get
            {
                return PDelegate.WriteBufferSize;
            }
            set
            {
                PDelegate.WriteBufferSize = value;
            }
        }

        /// <summary>
        /// The getter throws rather than returning null, so every forwarding member fails fast with
        /// NotImplementedException when no target is set.
        /// </summary>
        public IPort PDelegate
        {
            get
            {
                if (_pDelegate == null) throw new System.NotImplementedException();
                return _pDelegate;
            }
            set
            {
                _pDelegate = value;
            }
        }

        /// <summary>
        /// Handlers are attached to the current target and are not stored here. If PDelegate is
        /// replaced later, the handlers stay on the old target and the new one has none, so
        /// subscribers must subscribe again after a swap.
        /// </summary>
        public event SerialDataReceivedEventHandler DataReceived
        {
            add
            {
                if (this.PDelegate != null)
                {
                    this.PDelegate.DataReceived += value;
                }
            }
            remove
            {
                if (this.PDelegate != null)
                {
                    this.PDelegate.DataReceived -= value;
                }
            }
        }

        public void Close()
        {
            this.PDelegate.Close();
        }

        public void DiscardInBuffer()
        {
            this.PDelegate.DiscardInBuffer();
        }

        public void DiscardOutBuffer()
        {
            this.PDelegate.DiscardOutBuffer();
        }

        public void Open()
        {
            this.PDelegate.Open();
        }

        public int ReadByte()
        {
            return this.PDelegate.ReadByte();
        }

        public int ReadChar()
        {
            return this.PDelegate.ReadChar();
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            this.PDelegate.Write(buffer, offset, count);
        }

        public void Write(string text)
        {
            this.PDelegate.Write(text);
        }
    }
}
