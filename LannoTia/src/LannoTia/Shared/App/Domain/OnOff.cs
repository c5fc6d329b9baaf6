/*
 * Byte-backed switch state, with _OFF as 0 and _ON as 1.
 */
namespace LannoTia.Shared.App.Domain
{
    public enum OnOff : byte
    {
        _OFF = 0,
        _ON = 1
    }
}
