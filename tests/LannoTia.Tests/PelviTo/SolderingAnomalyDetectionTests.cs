using System.Linq;
using PelviTo.AnomalyDetection;
using Xunit;

namespace LannoTia.Tests.PelviTo
{
    public class SolderingAnomalyDetectionTests
    {
        private static int[] Bump(int length, int peak) =>
            Enumerable.Range(0, length).Select(i => 20 + (int)((peak - 20) * System.Math.Sin(System.Math.PI * i / (length - 1)))).ToArray();

        [Fact]
        public void ASolderingLikeItsReferenceScoresHighAndAnUnlikeOneLow()
        {
            var detection = new SolderingAnomalyDetection { MaintenancePower = 20 };
            detection.SetReferenceSoldering(Bump(40, 90));

            int like = detection.Compare(Bump(42, 88));
            int shorter = detection.Compare(Bump(15, 60));

            Assert.InRange(like, 900, 1000);
            Assert.InRange(shorter, 0, 400);
        }
    }
}
