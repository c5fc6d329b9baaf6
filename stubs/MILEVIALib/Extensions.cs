// Replacement for the maker's general library MILEVIALib (in no package registry): the extension methods its callers use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MILEVIALib.Extensions
{
    public static class ExtensionMethods
    {
        /// <summary>The first <paramref name="length"/> characters, or the whole string when it is shorter.</summary>
        public static string Left(this string value, int length)
        {
            return value.Length <= length ? value : value.Substring(0, length);
        }

        /// <summary>A new array holding <paramref name="first"/> followed by <paramref name="second"/>.</summary>
        public static T[] Combine<T>(this T[] first, T[] second)
        {
            var result = new T[first.Length + second.Length];
            Array.Copy(first, result, first.Length);
            Array.Copy(second, 0, result, first.Length, second.Length);
            return result;
        }

        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            var result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        /// <summary>
        /// Resamples the series to round(Count * scale) evenly spread points, each taking the value of
        /// the nearest original point, so the first and last values stay and whole values stay whole:
        /// a scale of 2 doubles the points, 0.5 halves them.
        /// </summary>
        public static List<double> Rescale(this List<double> values, double scale)
        {
            int count = (int)Math.Round(values.Count * scale);
            var result = new List<double>(count);
            if (values.Count == 0 || count <= 0)
                return result;
            double step = count == 1 ? 0 : (double)(values.Count - 1) / (count - 1);
            for (int i = 0; i < count; i++)
                result.Add(values[(int)Math.Round(i * step)]);
            return result;
        }

        /// <summary>Population standard deviation of the values from index <paramref name="from"/> to <paramref name="to"/>, both included.</summary>
        public static double StandardDeviation(this List<double> values, int from, int to)
        {
            var range = values.Skip(from).Take(to - from + 1).ToList();
            if (range.Count == 0)
                return 0;
            double mean = range.Average();
            return Math.Sqrt(range.Sum(x => (x - mean) * (x - mean)) / range.Count);
        }
    }
}
