/*
 * Upcoming tool mode, stored in a byte as a single ASCII character code.
 */
namespace LannoTia.Stations.Domain.Ports
{
    public enum ToolFutureMode : byte
    {
        Sleep = 0x53, // S
        Hibernation = 0x48, // H
        NoFutureMode = 0x4E //N
    }
}
