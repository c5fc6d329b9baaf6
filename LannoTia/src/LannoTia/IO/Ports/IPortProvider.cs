namespace LannoTia.IO.Ports
{
    /// <summary>
    /// Gets a list of available port names.
    /// </summary>
    /// <remarks>
    /// When building a module based on this specification, you should decide whether to return an array 
    /// of empty strings or <c>null</c> when no port names are available.
    /// </remarks>
    public interface IPortProvider
    {
        #region Methods
        /// <summary>
        /// With no ports available, an implementation may return null, so callers must check for
        /// it.
        /// </summary>
        IPort[] GetPorts();
        #endregion
    }
}
