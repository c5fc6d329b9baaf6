namespace LannoTia.IO.Ports
{
    /// <summary>
    /// The <c>Handshake</c> enumeration defines the possible values to be assigned to the <see cref="IPort.Handshake"/> property.
    /// </summary>
    public enum Handshake
    {
        /// <summary>
        /// The <c>Handshake.None</c> enumeration member defines that no handshaking is to be used.
        /// </summary>
        None,
        /// <summary>
        /// The <c>Handshake.XOnXOff</c> enumeration member defines that software handshaking is to be used in order
        /// to pause and resume transmissions using XON/XOFF flow control.
        /// </summary>
        XOnXOff,
        /// <summary>
        /// The <c>Handshake.RequestToSend</c> enumeration member defines that hardware handshaking is to be used
        /// in order to pause and resume transmissions using RTS/CTS flow control.
        /// </summary>
        RequestToSend,
        /// <summary>
        /// The <c>Handshake.RequestToSendXOnXOff</c> enumeration member defines that hardware handshaking and 
        /// software handshaking are both to be used.
        /// </summary>
        RequestToSendXOnXOff
    }
}
