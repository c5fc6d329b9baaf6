/*
 * Tests SolderingAnomalyDetection, which scores a power curve against a reference curve. A like
 * curve is expected to score between 900 and 1000, a short and low one between 0 and 400. The
 * second test takes a soldering found by the streaming detector, makes a reference from it through
 * ParserReferenceSoldering, reads the power back and scores the same soldering against it.
 */
using System.Collections.Generic;
using System.Linq;
using PelviTo.AnomalyDetection;
using Xunit;

namespace LannoTia.Tests.PelviTo
{
    public class SolderingAnomalyDetectionTests
    {
        /// <summary>
        /// A half-sine from 20 up to about peak and back to 20 over length samples. Bump(40, 90) is
        /// 20 at i = 0 and i = 39 and about 89 near i = 19; 20 matches MaintenancePower.
        /// </summary>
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

        [Fact]
        public void AReferenceMadeFromASolderingOverFiveSecondsReadsBackAndScoresItHigh()
        {
            var series = new List<(int, int)>();
            StreamingDetectSolderingTests.Idle(series, 120);
            StreamingDetectSolderingTests.Soldering(series, 90, 60);
            StreamingDetectSolderingTests.Idle(series, 60);
            var detector = StreamingDetectSolderingTests.NewDetector();
            Assert.Single(StreamingDetectSolderingTests.Run(detector, series));
            var soldering = detector.GetSolderingInfo();
            // More than 50 power samples shows that the whole 60-sample hold was captured, not a
            // fragment.
            Assert.True(soldering.power.Count > 50);

            var reference = ParserReferenceSoldering.GenerateReferenceSoldering(soldering, detector.MaintenancePower, 3150, 120, 1, "DDE_CAP26_7");
            var detection = new SolderingAnomalyDetection { MaintenancePower = detector.MaintenancePower };
            // The reference is read back through GetPower, so both writing and parsing the
            // reference take part in the score.
            detection.SetReferenceSoldering(ParserReferenceSoldering.GetPower(reference));

            Assert.InRange(detection.Compare(soldering.power.ToArray()), 900, 1000);
        }
    }
}
