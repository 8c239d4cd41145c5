// Stand-in for Mirror's SyncList: a list whose changes raise callbacks (on the host they fire as the server changes it).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mirror
{
    public class SyncList<T> : IList<T>, IReadOnlyList<T>
    {
        private readonly List<T> _items = new List<T>();
        private readonly IEqualityComparer<T> _comparer = EqualityComparer<T>.Default;

        /// <summary>(index) of the added item.</summary>
        public Action<int> OnAdd;
        /// <summary>(index, old item) when an item is replaced by a different one.</summary>
        public Action<int, T> OnSet;
        /// <summary>(index, removed item).</summary>
        public Action<int, T> OnRemove;
        public Action OnClear;

        public int Count => _items.Count;

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => _items[index];
            set
            {
                T old = _items[index];

                if (_comparer.Equals(old, value))
                    return;

                _items[index] = value;
                OnSet?.Invoke(index, old);
            }
        }

        public void Add(T item)
        {
            _items.Add(item);
            OnAdd?.Invoke(_items.Count - 1);
        }

        /// <summary>
        /// Inserting raises no callback in this stub, not even OnAdd, unlike Mirror's SyncList,
        /// which reports an insert with the new item's index.
        /// </summary>
        public void Insert(int index, T item)
        {
            _items.Insert(index, item);
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);

            if (index < 0)
                return false;

            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            T old = _items[index];
            _items.RemoveAt(index);
            OnRemove?.Invoke(index, old);
        }

        public void Clear()
        {
            _items.Clear();
            OnClear?.Invoke();
        }

        public bool Contains(T item) => IndexOf(item) >= 0;

        public int IndexOf(T item) => _items.FindIndex(x => _comparer.Equals(x, item));

        public int FindIndex(Predicate<T> match) => _items.FindIndex(match);

        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        public List<T>.Enumerator GetEnumerator() => _items.GetEnumerator();

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }
}
