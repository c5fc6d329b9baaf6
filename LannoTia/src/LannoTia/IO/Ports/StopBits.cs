namespace LannoTia.IO.Ports
{
    /// <summary>
    /// The <c>StopBits</c> enumeration defines the possible values to be assigned to the <see cref="IPort.StopBits"/> property.
    /// Since it is the most widely used, <see cref="One"/> is the default value. 
    /// </summary>
    public enum StopBits
    {
        /// <summary>
        /// The <c>StopBits.None</c> enumeration member defines the use of no stopbits.
        /// </summary>
        None,
        /// <summary>
        /// The <c>StopBits.One</c> enumeration member defines the use of one stopbit.
        /// </summary>
        One,
        /// <summary>
        /// The <c>StopBits.Two</c> enumeration member defines the use of two stopbits.
        /// </summary>
        Two,
        /// <summary>
        /// The <c>StopBits.OnePointFive</c> enumeration member defines the use of 1.5 stopbits.
        /// </summary>
        OnePointFive
    }
}
