// Stand-in for Unity's UnityEvent and UnityAction: listener lists invoked in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        /// <summary>
        /// Holds only listeners added in code, whereas Unity's UnityEvent also calls persistent
        /// listeners set in the Inspector, which this stub does not have.
        /// </summary>
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void RemoveListener(UnityAction call) => _listeners.RemoveAll(l => l == call);

        public void Invoke()
        {
            // A copy, so listeners may add or remove listeners while being called.
            foreach (UnityAction listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

        public void RemoveListener(UnityAction<T0> call) => _listeners.RemoveAll(l => l == call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in _listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
