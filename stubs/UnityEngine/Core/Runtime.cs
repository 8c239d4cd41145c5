// Stand-in for Unity's lifecycle: Awake, OnEnable, Start, Update and Destroy, driven by the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Behaviour
    {
        internal bool Awoken;
        internal bool EnableCalled;
        internal bool Started;

        /// <summary>Called once, before Awake, when the object has been built or instantiated with its serialized values.</summary>
        internal virtual void OnBuilt()
        {
        }
    }

    internal static class Runtime
    {
        internal static int Suspended;
        internal static bool BuildingAssets;

        private static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        private static readonly List<(Object target, float time)> _pendingDestroys = new List<(Object, float)>();

        internal static int ExecutionOrder(Type type) =>
            type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        internal static void OnComponentAdded(Component component)
        {
            if (component is not Behaviour behaviour || component.gameObject.IsAsset)
                return;

            int order = ExecutionOrder(behaviour.GetType());
            int index = _behaviours.FindLastIndex(b => ExecutionOrder(b.GetType()) <= order);
            _behaviours.Insert(index + 1, behaviour);

            if (Suspended == 0 && component.gameObject.activeInHierarchy)
                Activate(behaviour);
        }

        /// <summary>Awake and OnEnable for every behaviour of a hierarchy that has just come to exist.</summary>
        internal static void Awaken(IEnumerable<GameObject> roots)
        {
            List<Behaviour> behaviours = roots
                .SelectMany(r => r.transform.SelfAndDescendants())
                .SelectMany(t => t.gameObject.Components.OfType<Behaviour>())
                .OrderBy(b => ExecutionOrder(b.GetType()))
                .ToList();

            foreach (Behaviour behaviour in behaviours)
            {
                if (!behaviour.IsDestroyed && behaviour.gameObject.activeInHierarchy)
                    Activate(behaviour);
            }
        }

        private static void Activate(Behaviour behaviour)
        {
            if (!behaviour.Awoken)
            {
                behaviour.Awoken = true;
                behaviour.OnBuilt();
                Messages.Send(behaviour, "Awake");
            }

            if (behaviour.enabled && !behaviour.EnableCalled && !behaviour.IsDestroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.EnableCalled = true;
                Messages.Send(behaviour, "OnEnable");
            }
        }

        private static void Deactivate(Behaviour behaviour)
        {
            if (!behaviour.EnableCalled)
                return;

            behaviour.EnableCalled = false;
            Messages.Send(behaviour, "OnDisable");
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;

            if (wasActive == isActive || go.IsAsset || Suspended > 0)
                return;

            List<Behaviour> behaviours = go.transform.SelfAndDescendants()
                .Where(t => t == go.transform || t.gameObject.activeSelf)
                .SelectMany(t => t.gameObject.Components.OfType<Behaviour>())
                .OrderBy(b => ExecutionOrder(b.GetType()))
                .ToList();

            foreach (Behaviour behaviour in behaviours)
            {
                if (isActive)
                {
                    if (behaviour.gameObject.activeInHierarchy)
                        Activate(behaviour);
                }
                else
                {
                    Deactivate(behaviour);

                    if (behaviour is MonoBehaviour mono)
                        Coroutines.StopAll(mono);
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            if (behaviour.gameObject.IsAsset || Suspended > 0 || !behaviour.gameObject.activeInHierarchy)
                return;

            if (behaviour.enabled)
                Activate(behaviour);
            else
                Deactivate(behaviour);
        }

        internal static void RunStarts()
        {
            foreach (Behaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour.EnableCalled && !behaviour.Started && !behaviour.IsDestroyed)
                {
                    behaviour.Started = true;
                    Messages.Send(behaviour, "Start");
                }
            }
        }

        internal static void SendToAll(string message)
        {
            foreach (Behaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour.EnableCalled && behaviour.Started && !behaviour.IsDestroyed)
                    Messages.Send(behaviour, message);
            }
        }

        internal static void QueueDestroy(Object target, float time) => _pendingDestroys.Add((target, time));

        internal static void ProcessDestroys()
        {
            foreach (var pending in _pendingDestroys.ToArray())
            {
                if (pending.time <= Time.time)
                {
                    _pendingDestroys.Remove(pending);
                    DestroyNow(pending.target);
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target is null || target.IsDestroyed)
                return;

            switch (target)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                // Destroying a Transform destroys its whole GameObject here; Unity refuses this
                // with an error and leaves the object alone.
                case Transform transform:
                    DestroyGameObject(transform.gameObject);
                    break;
                case Component component:
                    DestroyComponent(component);
                    component.gameObject.Components.Remove(component);
                    break;
                default:
                    // Any other Object is only marked destroyed here, with no OnDisable or
                    // OnDestroy, both of which Unity sends to a ScriptableObject.
                    target.IsDestroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<Transform> all = go.transform.SelfAndDescendants().ToList();

            foreach (Transform t in all)
            {
                foreach (Behaviour behaviour in t.gameObject.Components.OfType<Behaviour>().ToArray())
                    Deactivate(behaviour);
            }

            foreach (Transform t in all)
            {
                foreach (Component component in t.gameObject.Components.ToArray())
                    DestroyComponent(component);

                t.gameObject.IsDestroyed = true;
            }

            if (go.transform.parent != null)
                go.transform.parent.Children.Remove(go.transform);
            else
                SceneManagement.SceneManager.RemoveRoot(go);
        }

        private static void DestroyComponent(Component component)
        {
            if (component.IsDestroyed)
                return;

            if (component is Behaviour behaviour)
            {
                Deactivate(behaviour);

                if (behaviour.Awoken)
                    Messages.Send(behaviour, "OnDestroy");

                _behaviours.Remove(behaviour);

                if (behaviour is MonoBehaviour mono)
                {
                    Coroutines.StopAll(mono);
                    mono.CancelDestroyToken();
                }
            }

            component.IsDestroyed = true;
        }
    }

    /// <summary>Calls messages such as Update by name, as Unity does, whatever their access.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (_cache.TryGetValue((type, name), out MethodInfo method))
                return method;

            for (Type t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);

                if (method != null)
                    break;
            }

            _cache[(type, name)] = method;
            return method;
        }

        internal static void Send(Object target, string name, object argument = null)
        {
            MethodInfo method = Find(target.GetType(), name);

            if (method == null)
                return;

            try
            {
                object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });

                // Any message that returns IEnumerator runs as a coroutine here, including Awake
                // and Update; Unity allows this only for some messages, such as Start, and reports
                // a script error for the per-frame ones and Awake.
                if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mono)
                    mono.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
