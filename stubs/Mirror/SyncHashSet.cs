// Stand-in for Mirror's SyncHashSet: a set whose changes raise callbacks (on the host they fire as the server changes it).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mirror
{
    public class SyncHashSet<T> : ICollection<T>, IReadOnlyCollection<T>
    {
        private readonly HashSet<T> _items = new HashSet<T>();

        public Action<T> OnAdd;
        public Action<T> OnRemove;
        public Action OnClear;

        public int Count => _items.Count;

        public bool IsReadOnly => false;

        /// <summary>False (and no callback) when the item is already there.</summary>
        public bool Add(T item)
        {
            if (!_items.Add(item))
                return false;

            OnAdd?.Invoke(item);
            return true;
        }

        void ICollection<T>.Add(T item) => Add(item);

        public bool Remove(T item)
        {
            if (!_items.Remove(item))
                return false;

            OnRemove?.Invoke(item);
            return true;
        }

        public void Clear()
        {
            _items.Clear();
            OnClear?.Invoke();
        }

        public bool Contains(T item) => _items.Contains(item);

        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        public HashSet<T>.Enumerator GetEnumerator() => _items.GetEnumerator();

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }
}
