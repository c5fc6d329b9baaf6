using System.Diagnostics.CodeAnalysis;

namespace LannoTia.IO.Ports
{
    /// <summary>
    /// The <c>Parity</c> enumeration defines the possible values to be assigned to the <see cref="IPort.Parity"/> property.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames", Justification = "The name is correct, the naming rule is not accurate.")]
    public enum Parity
    {
        /// <summary>
        /// The Parity.None enumeration member is used for protocols that require no parity-check byte.
        /// </summary>
        None,
        /// <summary>
        /// The Parity.Odd enumeration member is used for protocols that require that the sum of all 1 bits in the
        /// parity-check byte add up to an odd number.
        /// </summary>
        Odd,
        /// <summary>
        /// The Parity.Even enumeration member is used for protocols that require that the sum of all 1 bits in the
        /// parity-check byte add up to an even number.
        /// </summary>
        Even,
        /// <summary>
        /// The Parity.Mark enumeration member is used for protocols that require that the parity-check byte always
        /// be a mark (1).
        /// </summary>
        Mark,
        /// <summary>
        /// The Parity.Space enumeration member is used for protocols that require that the parity-check byte always
        /// be a space (0)/.
        /// </summary>
        Space
    }
}
