using System.Collections.Generic;
using System.Linq;

namespace PelviTo.Helpers
{
    /// <summary>
    /// Moving average over the last <c>size</c> values; a size of 1 passes each value through.
    /// </summary>
    public class Filter
    {
        private readonly int _size;
        private readonly Queue<int> _values = new Queue<int>();

        public Filter(int size)
        {
            _size = size < 1 ? 1 : size;
        }

        public double Add(int value)
        {
            _values.Enqueue(value);
            if (_values.Count > _size)
                _values.Dequeue();
            return _values.Average();
        }
    }
}
