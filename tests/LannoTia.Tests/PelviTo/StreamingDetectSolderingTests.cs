/*
 * Builds synthetic (power, temperature) streams from idle and soldering pieces and feeds them one
 * sample at a time to StreamingDetectSoldering. A soldering is collected each time the status
 * leaves Soldering. The tests check where two solderings are placed, and that nothing is reported
 * during calibration, for a slow power drift, or with the tool on its stand. The helpers are
 * internal so the anomaly-detection tests can reuse them.
 */
using System.Collections.Generic;
using PelviTo.DetectSoldering;
using Xunit;

namespace LannoTia.Tests.PelviTo
{
    public class StreamingDetectSolderingTests
    {
        private const int SELECTED_TEMP = 350;

        /// <summary>Idle samples: power around 20, temperature at the selected one.</summary>
        internal static void Idle(List<(int power, int temp)> series, int count)
        {
            for (int i = 0; i < count; i++)
                series.Add((20 + (i % 3), SELECTED_TEMP + (i % 2)));
        }

        /// <summary>A soldering: power rises to <paramref name="peak"/>, holds, falls back; the tip cools meanwhile.</summary>
        internal static void Soldering(List<(int power, int temp)> series, int peak, int hold)
        {
            // Six ramp steps with integer division: for peak 90, power goes 31, 43, 55, 66, 78, 90
            // while temperature drops 3 per step to 332.
            for (int i = 1; i <= 6; i++) series.Add((20 + (peak - 20) * i / 6, SELECTED_TEMP - 3 * i));
            // Holds power at peak and temperature at 332, the bottom of the ramp.
            for (int i = 0; i < hold; i++) series.Add((peak, SELECTED_TEMP - 18));
            // Mirrors the ramp from step 5 down to 0, ending at power 20 and 350, so a soldering
            // spans 12 + hold samples.
            for (int i = 5; i >= 0; i--) series.Add((20 + (peak - 20) * i / 6, SELECTED_TEMP - 3 * i));
        }

        /// <summary>
        /// The selected temperature matches the idle temperature of the series.
        /// </summary>
        internal static StreamingDetectSoldering NewDetector() =>
            new StreamingDetectSoldering { Tool = "t245", Regulation = 1, SelectedTemperature = SELECTED_TEMP };

        /// <summary>Feeds the series and returns each soldering reported, as (start, end).</summary>
        internal static List<(int start, int end)> Run(StreamingDetectSoldering detector, List<(int power, int temp)> series, bool outsideStand = true)
        {
            var found = new List<(int, int)>();
            bool soldering = false;
            foreach (var (power, temp) in series)
            {
                detector.Add(power, temp, outsideStand);
                bool now = detector.Status == SolderingStatus.Soldering;
                // A soldering is taken only when the status falls out of Soldering, so one still
                // running at the end of the series is not reported.
                if (soldering && !now)
                {
                    var info = detector.GetSolderingInfo();
                    found.Add((info.start, info.end));
                }
                soldering = now;
            }
            return found;
        }

        [Fact]
        public void TwoSolderingsInTheStreamAreReportedWhereTheyAre()
        {
            var series = new List<(int, int)>();
            Idle(series, 120);
            // The zero-based index of the first soldering's first sample.
            int first = series.Count;
            Soldering(series, 90, 25);
            Idle(series, 80);
            int second = series.Count;
            Soldering(series, 90, 25);
            Idle(series, 60);

            var found = Run(NewDetector(), series);

            Assert.Equal(2, found.Count);
            // The stream positions are 1-based; a start may reach back into the detection window.
            Assert.InRange(found[0].start, first - 10, first + 6);
            // With hold 25 the soldering covers 37 samples, from first to first + 36, so its end
            // should fall inside first + 30 to first + 40.
            Assert.InRange(found[0].end, first + 30, first + 40);
            Assert.InRange(found[1].start, second - 10, second + 6);
            Assert.InRange(found[1].end, second + 30, second + 40);
        }

        [Fact]
        public void NoSolderingIsReportedBeforeCalibrationEnds()
        {
            var series = new List<(int, int)>();
            // Calibration takes the first 35 samples; this soldering rises inside them.
            Idle(series, 15);
            // The soldering occupies samples 15 to 40, so its rise, up to sample 20, lies inside
            // the first 35 samples.
            Soldering(series, 90, 14);
            Idle(series, 10);

            Assert.Empty(Run(NewDetector(), series));
        }

        [Fact]
        public void ASlowPowerDriftIsNoSoldering()
        {
            var series = new List<(int, int)>();
            Idle(series, 120);
            // Power climbs by one every ten samples, from 20 to 29 plus 0..2 noise, while
            // temperature stays at 350.
            for (int i = 0; i < 100; i++) series.Add((20 + i / 10 + (i % 3), SELECTED_TEMP));

            Assert.Empty(Run(NewDetector(), series));
        }

        [Fact]
        public void ToolOnTheStandIsNeverSoldering()
        {
            var series = new List<(int, int)>();
            Idle(series, 120);
            Soldering(series, 90, 25);
            Idle(series, 40);

            var detector = NewDetector();
            // Every sample says the tool is on its stand, and the detector is expected still to be
            // calibrating at the end.
            Assert.Empty(Run(detector, series, outsideStand: false));
            Assert.Equal(SolderingStatus.Calibrating, detector.Status);
        }
    }
}
