// Stand-in for MetaVoiceChat's reactive property: a value that tells listeners when it changes.
using System;
using System.Collections.Generic;

namespace MetaVoiceChat.Utils
{
    public class ReactiveProperty<T>
    {
        private T _value;

        public ReactiveProperty(T value)
        {
            _value = value;
        }

        /// <summary>Raised with the new value whenever Value changes.</summary>
        public event Action<T> OnValueChanged;

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }

                _value = value;
                OnValueChanged?.Invoke(value);
            }
        }
    }
}
