/*
 * Builds and reads reference solderings stored as ASCII JSON, and scores a new soldering against a
 * stored reference. GenerateReferenceSoldering resamples a detected soldering's power and
 * temperature to a 10 ms grid. It then rescales by half until at most 500 points remain, recording
 * the number of halvings in "Interval". GetPower reads the power back and resamples it to the 100
 * ms analysis step. SolderingAnomalyDetection receives those points through SetReferenceSoldering
 * and rates each new soldering with Compare, subtracting MaintenancePower from both energies.
 */
using MILEVIALib.Extensions;
using MILEVIALib.TimeSeries;
using MathNet.Numerics.Statistics;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PelviTo.AnomalyDetection
{
    public static class ParserReferenceSoldering
    {
        private const double ANALYSIS_INTERVAL_MILLISECONDS = 100;
        private const double JSON_INTERVAL_MILLISECONDS = 10;
        private const int MAX_POINTS_DATA_JSON = 500;

        public static byte[] GenerateReferenceSoldering(DetectSoldering.SolderingInfo solderingInfo, double maintenancePower, int selectedTemp, int maxPowerLimit, int connectedTool, string model)
        {
            var solderingDuration = solderingInfo.end - solderingInfo.start;

            // Energy is power above maintenance level summed over the soldering, scaled by the
            // power limit: a power sum of 5000, maintenance 20, duration 100 and limit 130 give
            // (5000 - 2000) * 130 / 1000 = 390.
            int solderingEnergy = (int)(((solderingInfo.power.Sum() - maintenancePower * solderingDuration) * maxPowerLimit) / 1000);
            var interval = RescaleData(solderingInfo, out List<double> power, out List<double> temp);
            var numData = new JArray();
            for (int i = 0; i < power.Count; i++)
            {
                numData.Add(new JObject { ["P"] = power[i], ["T"] = temp[i] });
            }
            // Average and extremes come from the resampled, rounded lists; an empty soldering
            // stores zeros instead of failing on Max or Min.
            var averagePower = power.Count > 0 ? (int)(power.Sum() / power.Count) : 0;
            var maxTemp = temp.Count > 0 ? (int)temp.Max() : 0;
            var minTemp = temp.Count > 0 ? (int)temp.Min() : 0;

            // Duration and EndPosition count resampled points, not milliseconds; GetPower reads
            // StartPosition, EndPosition, Interval and each point's "P" key back from this layout.
            var o = new JObject { ["_Type"] = "REFERENCE", ["_V"] = 1, ["_"] = new JObject { ["Name"] = "", ["Description"] = "", ["Model"] = model, ["SelTemp"] = selectedTemp, ["Control"] = 0, ["Cartridge"] = 0, ["Duration"] = numData.Count, ["AvgPower"] = averagePower, ["MaxPower"] = maxPowerLimit, ["Energy"] = solderingEnergy, ["MaxTemp"] = maxTemp, ["MinTemp"] = minTemp, ["StartPosition"] = 0, ["EndPosition"] = numData.Count - 1, ["Interval"] = interval, ["Tool"] = connectedTool, ["NumData"] = numData } };

            return Encoding.ASCII.GetBytes(o.ToString());
        }

        private static int RescaleData(DetectSoldering.SolderingInfo solderingInfo, out List<double> power, out List<double> temp)
        {
            var scale = JSON_INTERVAL_MILLISECONDS;
            power = solderingInfo.power.Select(x => (double)x).ToList().Rescale(scale).Select(x => Math.Round(x)).ToList();
            temp = solderingInfo.temperature.Select(x => (double)x).ToList().Rescale(scale).Select(x => Math.Round(x)).ToList();

            int interval = 0;
            // Each pass rescales both lists by 0.5 and adds one to interval, so interval n stands
            // for a step of 10 * 2^n ms as decoded by GetMillisecondsIntervalValue.
            while (power.Count > MAX_POINTS_DATA_JSON)
            {
                interval++;
                power = power.Rescale(0.5);
                temp = temp.Rescale(0.5);
            }

            return interval;
        }

        public static int[] GetPower(byte[] data)
        {
            List<double> power = new List<double>();
            var dataString = Encoding.ASCII.GetString(data);
            var l = JObject.Parse(dataString);
            var array = (JArray)l["_"]["NumData"];

            int start = int.Parse(l["_"]["StartPosition"].ToString());
            int end = int.Parse(l["_"]["EndPosition"].ToString());
            int interval = int.Parse(l["_"]["Interval"].ToString().ToString());
            // Reads points from StartPosition up to, but not including, EndPosition.
            for (int i = start; i < end; i++)
            {
                power.Add(int.Parse((string)array[i]["P"]));
            }
            // Converts the stored step to the 100 ms analysis step: interval 2 means 40 ms, so the
            // ratio is 0.4.
            var ratio = GetMillisecondsIntervalValue(interval) / ANALYSIS_INTERVAL_MILLISECONDS;
            power = power.Rescale(ratio);

            return power.Select(x => (int)x).ToArray();
        }

        private static int GetMillisecondsIntervalValue(int interval)
        {
            return 10 * (int)Math.Pow(2, interval);
        }
    }

    public class SolderingAnomalyDetection
    {
        /// <summary>
        /// Starts empty and is replaced by the same array passed to SetReferenceSoldering, not a
        /// copy.
        /// </summary>
        private int[] _referencePoints;
        public double MaintenancePower { get; set; }

        public SolderingAnomalyDetection()
        {
            _referencePoints = new int[0];
        }

        public void SetReferenceSoldering(int[] referencePower)
        {
            _referencePoints = referencePower;
        }

        /// <summary>
        /// Returns a similarity score from 0 to 1000 built from three parts. Two are ratios of the
        /// smaller over the larger value, one for length and one for energy above maintenance
        /// power. The third is the Pearson correlation of both series aligned along a DTW path.
        /// </summary>
        public int Compare(int[] solderingPoints)
        {
            double referenceLength = _referencePoints.Length;
            double solderingLength = solderingPoints.Length;

            double ratioLength = Math.Min(solderingLength, referenceLength) / Math.Max(solderingLength, referenceLength);

            double referenceEnergy = _referencePoints.Sum() - (referenceLength * MaintenancePower);
            double solderingEnergy = solderingPoints.Sum() - (solderingLength * MaintenancePower);
            double ratioEnergy = Math.Min(solderingEnergy, referenceEnergy) / Math.Max(solderingEnergy, referenceEnergy);


            double correlation = 0;
            // The DTW alignment runs only when the shorter series is over half the longer;
            // otherwise correlation stays 0 and the score can reach at most 850.
            if (ratioLength > 0.5)
            {
                var path = new DTW(_referencePoints.Select(x => (double)x).ToArray(), solderingPoints.Select(x => (double)x).ToArray(), 10).GetPath();
                List<double> path_reference = new List<double>();
                List<double> path_soldering = new List<double>();
                // Each path entry pairs a reference index with a soldering index, so both lists
                // end up the same length for Pearson.
                foreach (Tuple<int, int> pathi in path)
                {
                    path_reference.Add(_referencePoints[pathi.Item1]);
                    path_soldering.Add(solderingPoints[pathi.Item2]);
                }
                correlation = Correlation.Pearson(path_reference, path_soldering);
            }

            // Weights values to different methods
            int value = (int)(((ratioEnergy * 0.5) + (ratioLength * 0.35f) + (correlation * 0.15f)) * 1000);
            // Energy 0.9, length 0.8 and correlation 0.7 give 450 + 280 + 105 = 835; the clamp
            // keeps results in 0..1000 when a negative energy ratio or correlation pulls the sum
            // below zero.
            return Math.Max(0, Math.Min(value, 1000));
        }
    }
}
