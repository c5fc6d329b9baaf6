using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace LannoTia.IO.Ports
{
    /// <summary>
    /// The <c>IPort</c> interface provides a set of rules to be implemented by port providers.
    /// </summary>
    public interface IPort
    {
        #region Properties
        /// <summary>
        /// Gets or sets the serial baud rate.
        /// </summary> 
        int BaudRate { get; set; }
        /// <summary>
        /// Gets the number of bytes of data in the receive buffer.
        /// </summary> 
        int BytesToRead { get; }
        /// <summary>
        /// Gets or sets the standard length of data bits per byte.
        /// </summary>
        int DataBits { get; set; }
        /// <summary>
        /// Gets or sets the byte encoding for pre- and post-transmission conversion of text. 
        /// </summary>
        Encoding Encoding { get; set; }
        /// <summary>
        /// Gets or sets the handshaking protocol for serial port transmission of data.
        /// </summary>
        Handshake Handshake { get; set; }
        /// <summary>
        /// Gets the state of the underlying port.
        /// </summary>
        bool IsOpen { get; }
        /// <summary>
        /// Gets or sets the parity-checking protocol.
        /// </summary>
        Parity Parity { get; set; }
        /// <summary>
        /// Gets or sets the port for communications, including but not limited to all available COM ports.
        /// </summary>
        string PortName { get; set; }
        /// <summary>
        /// Gets or sets the size of the read buffer.
        /// </summary>
        /// <remarks>
        /// If possible due to the adapter/driver architecture, this method will set the read buffer size to the
        /// specified value. If not possible, this method will simply have no effect.
        /// </remarks>
        int ReadBufferSize { get; set; }
        /// <summary>
        /// Gets or sets the time in milliseconds to wait for reading data before timeout.
        /// </summary>
        int ReadTimeout { get; set; }
        /// <summary>
        /// Gets or sets the standard number of stopbits per byte.
        /// </summary>
        StopBits StopBits { get; set; }
        /// <summary>
        /// Gets or sets the size of the write buffer.
        /// </summary>
        /// <remarks>
        /// If possible due to the adapter/driver architecture, this method will set the write buffer size to the
        /// specified value. If not possible, this method will simply have no effect.
        /// </remarks>
        int WriteBufferSize { get; set; }
        #endregion
        #region Events
        /// <summary>
        /// Indicates that data has been received through a port represented by the <see cref="IPort"/> object.
        /// </summary>
        /// <remarks>In Microsoft .NET environments, the <c>SerialDataReceivedEventHandler</c> event can be handled using the
        /// <see cref="System.IO.Ports.SerialPort.DataReceived"/> event and <see cref="System.IO.Ports.SerialDataReceivedEventArgs"/>
        /// class.</remarks>
        event SerialDataReceivedEventHandler DataReceived;
        #endregion
        #region Methods
        /// <summary>
        /// Opens a new serial port connection.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Not Necessary")]
        void Open();
        /// <summary>
        /// Closes the port connection, sets the <see cref="IPort.IsOpen"/> property to false.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "IDisposable is not being used.")]
        void Close();
        /// <summary>
        /// Discards data from the serial driver's receive buffer.
        /// </summary>
        void DiscardInBuffer();
        /// <summary>
        /// Discards data from the serial driver's transmit buffer.
        /// </summary>
        void DiscardOutBuffer();
        /// <summary>
        /// Synchronously reads one byte from the <see cref="IPort"/> object's input buffer.
        /// </summary>
        /// <returns>The byte, cast to an <see cref="System.Int32"/>, or -1 if the end of the stream has been read.</returns>
        int ReadByte();
        /// <summary>
        /// Synchronously reads a file's next character from the input stream.
        /// </summary>
        /// <returns>The next character from the input stream, or -1 if no more characters are available.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "General exception catch needed.")]
        int ReadChar();
        /// <summary>
        /// Writes data to the underlying port using a byte array.
        /// </summary>
        /// <param name="buffer">The byte array that contains the data to write to the serial driver.</param>
        /// <param name="offset">The zero-based byte offset in <paramref name="buffer"/> at which to begin copying bytes from.</param>
        /// <param name="count">The number of bytes to be written.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "General exception catch needed.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Not Necessary")]
        void Write(byte[] buffer, int offset, int count);
        /// <summary>
        /// Writes a tring to the <see cref="IPort"/>.
        /// </summary>
        /// <param name="text">The string to write.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "General exception catch needed.")]
        void Write(string text);
        #endregion
    }
}
