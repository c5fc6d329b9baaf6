/*
 * Byte bit masks: 112 covers bits 4–6, 15 bits 0–3, 128 bit 7.
 */
namespace LannoTia.Shared.Communication.Domain
{
    internal enum StationAddresses : byte
    {
        MASK_STATION_ADDRESS = 112,
        MASK_BROADCAST_ADDRESS = 15,
        MASK_RESPONSE_ADDRESS = 128,
        SECONDARY_FIRMWARE_STATION_ADDRESS = 0
    }
}
