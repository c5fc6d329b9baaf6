// Replacement for the maker's general library MILEVIALib (in no package registry): streaming z-score peak signals.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MILEVIALib.TimeSeries
{
    /// <summary>
    /// Streaming z-score signal. Each value is compared with the centre and spread of the last
    /// <c>lag</c> filtered values: +1 when it lies more than <c>threshold</c> spreads above, -1 when
    /// below, else 0. A signalled value enters the history damped by <c>influence</c>. Until
    /// <c>lag</c> values are held the signal is 0.
    /// </summary>
    public abstract class ZScoreBase
    {
        private readonly List<double> _filtered = new List<double>();
        private double _threshold = 3;
        private double _influence = 0.5;
        private int _lag = 10;
        private double _centre;
        private double _spread;

        public void SetThreshold(double threshold) { _threshold = threshold; }
        public void SetInfluence(double influence) { _influence = influence; }
        public void SetLag(int lag) { _lag = lag; }

        /// <summary>The spread of the history the last signal was computed against.</summary>
        public double GetStandardDeviation() { return _spread; }

        public int Add(int value)
        {
            if (_filtered.Count < _lag)
            {
                _filtered.Add(value);
                if (_filtered.Count == _lag)
                    Compute();
                return 0;
            }

            int signal = 0;
            double filtered = value;
            if (Math.Abs(value - _centre) > _threshold * _spread)
            {
                signal = value > _centre ? 1 : -1;
                filtered = _influence * value + (1 - _influence) * _filtered[_filtered.Count - 1];
            }
            _filtered.Add(filtered);
            _filtered.RemoveAt(0);
            Compute();
            return signal;
        }

        private void Compute()
        {
            _centre = Centre(_filtered);
            _spread = Spread(_filtered, _centre);
        }

        protected abstract double Centre(List<double> values);
        protected abstract double Spread(List<double> values, double centre);
    }

    /// <summary>Z-score against the mean and standard deviation of the history.</summary>
    public class SmoothedZScore : ZScoreBase
    {
        protected override double Centre(List<double> values) => values.Average();

        protected override double Spread(List<double> values, double centre) =>
            Math.Sqrt(values.Sum(x => (x - centre) * (x - centre)) / values.Count);
    }

    /// <summary>Z-score against the median and the scaled median absolute deviation of the history, which outliers barely move.</summary>
    public class RobustZScore : ZScoreBase
    {
        protected override double Centre(List<double> values) => Median(values);

        protected override double Spread(List<double> values, double centre) =>
            1.4826 * Median(values.Select(x => Math.Abs(x - centre)).ToList());

        private static double Median(List<double> values)
        {
            var sorted = values.OrderBy(x => x).ToList();
            int mid = sorted.Count / 2;
            return sorted.Count % 2 == 1 ? sorted[mid] : (sorted[mid - 1] + sorted[mid]) / 2;
        }
    }
}
