/*
 * Lets Unity store a dictionary by mirroring it into a serialized list of pairs. OnBeforeSerialize
 * rebuilds that list from the live dictionary. OnAfterDeserialize rebuilds the dictionary from the
 * list and sets aside pairs it cannot insert, so they survive the round trip instead of vanishing.
 * Every IDictionary member delegates to _dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Infrastructure.Utils
{
    [System.Serializable]
    public class SerializedDictionary<TK, TV> : ISerializationCallbackReceiver, IDictionary<TK, TV>
    {
        /// <summary>
        /// This list matches the dictionary only right after a serialization callback, because Add,
        /// Remove and the indexer never touch it.
        /// </summary>
        [SerializeField] private List<SerializedPair<TK, TV>> pairs = new List<SerializedPair<TK, TV>>();
        public List<SerializedPair<TK, TV>> Pairs => pairs;

        private readonly Dictionary<TK, TV>                   _dictionary = new Dictionary<TK, TV>();

        [System.NonSerialized]
        private readonly List<SerializedPair<TK, TV>> _unhandledPairs = new List<SerializedPair<TK, TV>>();

        public void OnBeforeSerialize()
        {
            pairs.Clear();

            foreach (var kvp in _dictionary)
            {
                pairs.Add(new SerializedPair<TK, TV>(kvp.Key, kvp.Value));
            }

            // Set-aside pairs go after the dictionary's entries. For example, [A:1, A:2, B:3] is
            // written back with A:2 after B:3.
            for (int i = 0; i < _unhandledPairs.Count; i++)
            {
                pairs.Add(_unhandledPairs[i]);
            }
        }

        public void OnAfterDeserialize()
        {
            _dictionary.Clear();
            _unhandledPairs.Clear();

            for (var i = 0; i < pairs.Count; i++)
            {
                var pair = pairs[i];
                // A null key only ever occurs for reference-type keys, so for value types this
                // test only catches null pairs.
                if (pair == null || pair.Key == null)
                {
                    _unhandledPairs.Add(pair);
                    continue;
                }

                // The first pair with a key wins, and later duplicates are set aside rather than
                // overwriting it.
                if (!_dictionary.ContainsKey(pair.Key))
                {
                    _dictionary.Add(pair.Key, pair.Value);
                }
                else
                {
                    _unhandledPairs.Add(pair);
                }
            }
        }

        public TV this[TK key]
        {
            // Reading a missing key throws KeyNotFoundException, while setting a key adds it or
            // overwrites it.
            get => _dictionary[key];
            set => _dictionary[key] = value;
        }

        public ICollection<TK> Keys => _dictionary.Keys;
        public ICollection<TV> Values => _dictionary.Values;

        public int Count => _dictionary.Count;
        public bool IsReadOnly => false;

        public void Add(TK key, TV value)
        {
            _dictionary.Add(key, value);
        }

        public bool ContainsKey(TK key)
        {
            return _dictionary.ContainsKey(key);
        }

        public bool Remove(TK key)
        {
            return _dictionary.Remove(key);
        }

        public bool TryGetValue(TK key, out TV value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public void Add(KeyValuePair<TK, TV> item)
        {
            ((ICollection<KeyValuePair<TK, TV>>)_dictionary).Add(item);
        }

        /// <summary>
        /// Clear empties all three stores, so set-aside pairs and the serialized list go too.
        /// </summary>
        public void Clear()
        {
            _dictionary.Clear();
            _unhandledPairs.Clear();
            pairs.Clear();
        }

        public bool Contains(KeyValuePair<TK, TV> item)
        {
            return ((ICollection<KeyValuePair<TK, TV>>)_dictionary).Contains(item);
        }

        public void CopyTo(KeyValuePair<TK, TV>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TK, TV>>)_dictionary).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<TK, TV> item)
        {
            return ((ICollection<KeyValuePair<TK, TV>>)_dictionary).Remove(item);
        }

        public IEnumerator<KeyValuePair<TK, TV>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TK, TV>>)_dictionary).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_dictionary).GetEnumerator();
        }
    }
}
