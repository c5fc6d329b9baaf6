using System.Text;
using MILEVIALib.DataStructures;
using MILEVIALib.Security;
using Xunit;

namespace LannoTia.Tests
{
    public class MILEVIALibTests
    {
        [Fact]
        public void Crc16XModemOfTheCheckString()
        {
            Assert.Equal(0x31C3, CRC16_CCITT_XModem.ComputeChecksum(Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void MultilevelQueueServesHigherPriorityFirstAndKeepsOrderWithinALevel()
        {
            var queue = new MultilevelQueue<string>(3, 10);
            queue.Add("low1", 2);
            queue.Add("high1", 0);
            queue.Add("low2", 2);
            queue.Add("mid", 1);
            queue.Add("high2", 0);

            Assert.Equal(5, queue.Count);
            Assert.Equal(new[] { "high1", "high2", "mid", "low1", "low2" },
                new[] { queue.Remove(), queue.Remove(), queue.Remove(), queue.Remove(), queue.Remove() });
        }
    }
}
