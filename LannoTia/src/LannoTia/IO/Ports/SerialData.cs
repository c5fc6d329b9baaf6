namespace LannoTia.IO.Ports
{
    /// <summary>
    /// Values based on Microsoft .NET <c>SerialData</c> enumeration.
    /// </summary>
    public enum SerialData
    {
        /// <summary>
        /// Characters were read from the input buffer.
        /// </summary>
        Chars = 0x0001,
        /// <summary>
        /// An end-of-file character was read from the input buffer or from the stream.
        /// </summary>
        Eof = 0x0002
    }
}
