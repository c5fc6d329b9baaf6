namespace LannoTia.IO.Ports
{
    /// <summary>
    /// Represents the method that will handle <see cref="IPort.DataReceived"/> event of the <see cref="IPort"/>.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A <see cref="SerialDataReceivedEventArgs"/> object that contains the event data.</param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances", Justification = "Needed when cross-compiling to Standard.")]
    public delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);
}
