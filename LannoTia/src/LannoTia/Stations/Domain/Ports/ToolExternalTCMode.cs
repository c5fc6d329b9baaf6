/*
 * External thermocouple mode byte, with values 0x00 to 0x03 plus NO_TOOL at 0xFF.
 */
using System;

namespace LannoTia.Stations.Domain.Ports
{
    [Flags]
    public enum ToolExternalTCMode : byte
    {
        REGULATION = 0x00,
        PROTECTION = 0x01,
        PROTECTION_INFORMATION = 0x02,
        INFORMATION = 0x03,
        NO_TOOL = 0xFF,
    }
}
