/*
 * A ReactiveProperty whose current value is mirrored into a serialized field, so Unity can save it
 * and show it in the Inspector.
 */
using UnityEngine;

namespace R3
{
    [System.Serializable]
    public class SerializableReactiveProperty<T>: ReactiveProperty<T>, ISerializationCallbackReceiver
    {
        [SerializeField] private T value;

        public SerializableReactiveProperty(): base(default(T))
        {
        }

        public SerializableReactiveProperty(T value): base(value)
        {
        }

        /// <summary>
        /// Each change is copied into the serialized field, so the next save stores it.
        /// </summary>
        protected override void OnValueChanged(T value)
        {
            this.value = value;
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // The loaded value is written through the reference that GetValueRef returns, not
            // through the Value setter.
            GetValueRef() = this.value;
        }
    }
}
