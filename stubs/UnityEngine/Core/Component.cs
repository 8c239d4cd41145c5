// Stand-in for Unity's Component, Behaviour and MonoBehaviour: lookups, enabled state, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject GameObjectRef;

        public GameObject gameObject => GameObjectRef;

        public Transform transform => GameObjectRef.transform;

        public string tag => GameObjectRef.tag;

        public bool CompareTag(string tag) => GameObjectRef.CompareTag(tag);

        public T GetComponent<T>()
        {
            foreach (Component c in GameObjectRef.Components)
            {
                if (c is T found && !c.IsDestroyed)
                    return found;
            }

            return default;
        }

        public Component GetComponent(Type type) =>
            GameObjectRef.Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.IsDestroyed);

        public T[] GetComponents<T>() =>
            GameObjectRef.Components.Where(c => !c.IsDestroyed).OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && !(component is Object o && o == null);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(transform, includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(transform, includeInactive, result);
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                return;

            foreach (Component c in t.gameObject.Components)
            {
                if (c is T found && !c.IsDestroyed)
                    result.Add(found);
            }

            foreach (Transform child in t.Children)
                Collect(child, includeInactive, result);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                    continue;

                T found = t.GetComponent<T>();

                if (found != null)
                    return found;
            }

            return default;
        }
    }

    public partial class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;

                m_Enabled = value;
                Runtime.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !IsDestroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        private CancellationTokenSource _destroyTokenSource;

        public CancellationToken destroyCancellationToken
        {
            get
            {
                _destroyTokenSource ??= new CancellationTokenSource();

                if (IsDestroyed)
                    _destroyTokenSource.Cancel();

                return _destroyTokenSource.Token;
            }
        }

        internal void CancelDestroyToken() => _destroyTokenSource?.Cancel();

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);

        public void Invoke(string methodName, float time) =>
            Coroutines.Start(this, InvokeLater(methodName, time));

        private IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Messages.Send(this, methodName);
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Only runs the constructor; Unity's CreateInstance also calls the object's Awake and
            // OnEnable.
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            // Names the instance after its type, where Unity's CreateInstance leaves the name
            // empty.
            instance.name = typeof(T).Name;
            return instance;
        }
    }
}
