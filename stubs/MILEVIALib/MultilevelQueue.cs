// Replacement for the maker's general library MILEVIALib (in no package registry): a priority queue with aging.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MILEVIALib.DataStructures
{
    /// <summary>
    /// FIFO queues, one per level; level 0 is served first. An item that has waited longer than
    /// the aging time is served before the items of the lower levels, so none starves.
    /// </summary>
    public class MultilevelQueue<T>
    {
        private readonly Queue<(T item, DateTime added)>[] _levels;
        private readonly TimeSpan _aging;
        private readonly object _lock = new object();

        public MultilevelQueue(int levels, int secondsToAging)
        {
            _levels = Enumerable.Range(0, levels).Select(_ => new Queue<(T, DateTime)>()).ToArray();
            _aging = TimeSpan.FromSeconds(secondsToAging);
        }

        public int Count
        {
            get { lock (_lock) return _levels.Sum(q => q.Count); }
        }

        public void Add(T item, int level)
        {
            lock (_lock) _levels[Math.Clamp(level, 0, _levels.Length - 1)].Enqueue((item, DateTime.UtcNow));
        }

        /// <summary>Takes the next item; throws InvalidOperationException when all levels are empty.</summary>
        public T Remove()
        {
            lock (_lock)
            {
                var now = DateTime.UtcNow;
                var aged = _levels.Where(q => q.Count > 0 && now - q.Peek().added > _aging)
                                  .OrderBy(q => q.Peek().added).FirstOrDefault();
                var queue = aged ?? _levels.First(q => q.Count > 0);
                return queue.Dequeue().item;
            }
        }

        public void Dispose()
        {
            lock (_lock) foreach (var q in _levels) q.Clear();
        }
    }
}
