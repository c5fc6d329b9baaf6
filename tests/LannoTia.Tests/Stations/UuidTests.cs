/*
 * Checks how a cleaner station connecting over a loopback link treats the UID it reads. It keeps
 * an accepted one and replaces a rejected one through a write followed by a read.
 */
using System.Linq;
using System.Text;
using LannoTia.Search.Domain;
using LannoTia.Stations.Application.Stations;
using LannoTia.Tests.Communication;
using Xunit;

namespace LannoTia.Tests.Stations
{
    public class UuidTests
    {
        /// <summary>A cleaner whose UID starts as <paramref name="uid"/>; it stores what the PC writes to it.</summary>
        private static string ConnectCleaner(string uid)
        {
            using var station = new LoopbackStation(Station.Protocol.Protocol_02);
            byte[] stored = Encoding.ASCII.GetBytes(uid);
            // 0x1E returns the current UID and 0x1F overwrites it, so a UID the library writes is
            // what its next 0x1E returns.
            station.Serve(request =>
            {
                if (request.Command == 0x1E) return stored;
                if (request.Command == 0x1F) stored = request.Data;
                return new byte[0];
            });
            var cleaner = new CStation_CL(new ConnectionConfiguration
            {
                StationModel = "CLM_X_1",
                CommandProtocol = Station.Protocol.Protocol_02,
                FrameProtocol = Station.Protocol.Protocol_02,
                StationNumDevice = LoopbackStation.STATION,
                PCNumDevice = LoopbackStation.PC
            }, station.Com);
            return cleaner.UUID;
        }

        [Fact]
        public void AUidTheRulesRejectIsReplacedAndOneTheyAcceptIsKept()
        {
            // Three or fewer distinct characters are rejected: a new GUID is written and read back.
            string replaced = ConnectCleaner("ABABABABABABABABABABABABABABABAB");
            // This UID has two distinct characters and is rejected. The replacement is checked
            // only for a length of 32 and more than three distinct characters.
            Assert.Equal(32, replaced.Length);
            Assert.True(replaced.Distinct().Count() > 3);

            Assert.Equal("0123456789ABCDEF0123456789ABCDEF", ConnectCleaner("0123456789ABCDEF0123456789ABCDEF"));
        }
    }
}
