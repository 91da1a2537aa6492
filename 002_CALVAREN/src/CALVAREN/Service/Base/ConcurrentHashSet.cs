using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CALVAREN.Service.Base
{
    /// <summary>
    /// A thread-safe set that keeps its items in the order they were added (callers take First()
    /// to learn the master file name of a batch).
    /// </summary>
    public sealed class ConcurrentHashSet<T> : ICollection<T>
    {
        private readonly object _lock = new object();
        private readonly HashSet<T> _set = new HashSet<T>();
        private readonly List<T> _items = new List<T>();

        public int Count
        {
            get { lock (_lock) return _items.Count; }
        }

        public bool IsReadOnly => false;

        public void Add(T item)
        {
            lock (_lock)
            {
                if (_set.Add(item))
                {
                    _items.Add(item);
                }
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _set.Clear();
                _items.Clear();
            }
        }

        public bool Contains(T item)
        {
            lock (_lock) return _set.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (_lock) _items.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            lock (_lock)
            {
                return _set.Remove(item) && _items.Remove(item);
            }
        }

        public bool TryRemove(T item) => Remove(item);

        /// <summary>
        /// Enumerates a snapshot, so the set may change while it is read.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            lock (_lock) return _items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
