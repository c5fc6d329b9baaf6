// Replacement for the maker's general library MILEVIALib (in no package registry): dynamic time warping.
using System;
using System.Collections.Generic;

namespace MILEVIALib.TimeSeries
{
    /// <summary>
    /// Dynamic time warping of two series with absolute difference as the cost, inside a
    /// Sakoe-Chiba band of <c>window</c> steps (widened to the length difference).
    /// </summary>
    public class DTW
    {
        private readonly double[] _x;
        private readonly double[] _y;
        private readonly double[,] _cost;

        public DTW(double[] x, double[] y, int window)
        {
            _x = x;
            _y = y;
            int n = x.Length, m = y.Length;
            int band = Math.Max(window, Math.Abs(n - m));
            _cost = new double[n + 1, m + 1];
            for (int i = 0; i <= n; i++)
                for (int j = 0; j <= m; j++)
                    _cost[i, j] = double.PositiveInfinity;
            _cost[0, 0] = 0;
            for (int i = 1; i <= n; i++)
                for (int j = Math.Max(1, i - band); j <= Math.Min(m, i + band); j++)
                    _cost[i, j] = Math.Abs(x[i - 1] - y[j - 1]) +
                                  Math.Min(_cost[i - 1, j - 1], Math.Min(_cost[i - 1, j], _cost[i, j - 1]));
        }

        /// <summary>The warping path as (index in x, index in y) pairs, from the first points to the last.</summary>
        public IEnumerable<Tuple<int, int>> GetPath()
        {
            var path = new List<Tuple<int, int>>();
            int i = _x.Length, j = _y.Length;
            if (i == 0 || j == 0)
                return path;
            while (i > 0 && j > 0)
            {
                path.Add(Tuple.Create(i - 1, j - 1));
                double diagonal = _cost[i - 1, j - 1], up = _cost[i - 1, j], left = _cost[i, j - 1];
                if (diagonal <= up && diagonal <= left) { i--; j--; }
                else if (up <= left) i--;
                else j--;
            }
            path.Reverse();
            return path;
        }
    }
}
