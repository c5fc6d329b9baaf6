/*
 * Collects up to 50 integer samples and recomputes Mean and Std after each accepted one; later
 * samples are ignored and leave both values unchanged.
 */
using System.Linq;
using System.Collections.Generic;
using MILEVIALib.Extensions;

namespace PelviTo.Statistics
{
    public class SamplesStatistics
    {
        private const int MAX_SAMPLES = 50;
        private readonly List<int> _values;
        public double Mean { get; internal set; }
        public double Std { get; internal set; }

        public SamplesStatistics() { _values = new List<int>(); }

        public void Add(int power)
        {
            if (_values.Count() >= MAX_SAMPLES)
                return;

            _values.Add(power);
            // The cast to double avoids integer division: for values 1 and 2 the mean is 1.5, not
            // 1.
            Mean = (double)_values.Sum() / _values.Count();
            Std = _values.Select(x => (double)x).ToList().StandardDeviation(0, _values.Count() - 1);
        }
    }
}
