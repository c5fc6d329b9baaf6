using System;
using System.Linq;
using System.Text;

namespace LannoTia.Stations.Application.Uuid
{
    /// <summary>
    /// Makes the identifiers written to a station and reads back the one it holds. A station keeps
    /// its UID as ASCII text: protocol 02 stations 32 hex digits of a GUID, protocol 01 stations a
    /// MAC-style "XX-XX-XX-XX-XX-XX". An unset UID reads as NULs or 0xFF bytes.
    /// </summary>
    internal class UuidGenerator
    {
        /// <summary>The bytes to write to the station with WriteDeviceUID.</summary>
        public byte[] StationData { get; private set; } = new byte[0];

        /// <summary>The UUID read from the station's raw UID, without NUL, 0xFF or blank padding.</summary>
        public string UID { get; } = "";

        public UuidGenerator() { }

        public UuidGenerator(byte[] rawUid)
        {
            var printable = rawUid.Where(b => b > 0x20 && b < 0x7F).ToArray();
            UID = Encoding.ASCII.GetString(printable);
        }

        public void NewGUIDS()
        {
            StationData = Encoding.ASCII.GetBytes(Guid.NewGuid().ToString("N").ToUpperInvariant());
        }

        public void NewMAC()
        {
            var mac = new byte[6];
            Random.Shared.NextBytes(mac);
            // Locally administered, unicast.
            mac[0] = (byte)((mac[0] | 0x02) & 0xFE);
            StationData = Encoding.ASCII.GetBytes(BitConverter.ToString(mac));
        }
    }
}
