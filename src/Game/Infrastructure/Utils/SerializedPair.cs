/*
 * A key/value holder whose backing fields Unity serializes. Only the constructor sets Key, while
 * Value stays writable.
 */
using UnityEngine;

namespace Game.Infrastructure.Utils
{
    [System.Serializable]
    public class SerializedPair<TK, TV>
    {
        [field: SerializeField] public TK Key { get; private set; }
        [field: SerializeField] public TV Value { get; set; }

        public SerializedPair(TK key, TV value)
        {
            Key = key;
            Value = value;
        }
    }
}
