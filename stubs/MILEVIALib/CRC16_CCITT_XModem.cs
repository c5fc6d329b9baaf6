// Replacement for the maker's general library MILEVIALib (in no package registry): CRC-16/XMODEM.
namespace MILEVIALib.Security
{
    /// <summary>CRC-16/XMODEM: polynomial 0x1021, initial value 0, no reflection, no final XOR.</summary>
    public static class CRC16_CCITT_XModem
    {
        public static ushort ComputeChecksum(byte[] data)
        {
            ushort crc = 0;
            foreach (byte b in data)
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
            return crc;
        }
    }
}
