/*
 * Byte bit masks that split an address into station bits, broadcast bits and a response flag.
 */
namespace LannoTia.Modules.CommunicationMILEVIA
{
    internal enum EnumAddress : byte
    {
        MASK_STATION_ADDRESS = 0b01110000,
        MASK_BROADCAST_ADDRESS = 0b00001111,
        MASK_RESPONSE_ADDRESS = 0b10000000,

        SECONDARY_FIRMWARE_STATION_ADDRESS = 0b00000000
    }
}
