// Stand-in for UnityEngine.Object: names, Unity's null after Destroy, Instantiate, Destroy and finds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }

    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;

        internal bool IsDestroyed;

        [SerializeField] private string m_Name = "";

        public string name
        {
            get => this is Component component ? component.gameObject.name : m_Name;
            set
            {
                if (this is Component component)
                    component.gameObject.name = value;
                else
                    m_Name = value;
            }
        }

        /// <summary>
        /// Only the short type name is shown; Unity's ToString gives the namespace-qualified type,
        /// as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsDestroyed;

        public override int GetHashCode() => _id;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDestroyed;
            bool bNull = b is null || b.IsDestroyed;

            if (aNull || bNull)
                return aNull && bNull;

            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public static T Instantiate<T>(T original) where T : Object =>
            Cloner.Instantiate(original, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Cloner.Instantiate(original, parent, null, null);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            Cloner.Instantiate(original, parent, null, null, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Cloner.Instantiate(original, null, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Cloner.Instantiate(original, parent, position, rotation);

        public static AsyncInstantiateOperation<T> InstantiateAsync<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            new AsyncInstantiateOperation<T>(new[] { Instantiate(original, position, rotation) });

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.IsDestroyed)
                return;

            Runtime.QueueDestroy(obj, Time.time + t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;

            // A non-root object moves its whole hierarchy's root here; Unity only warns and moves
            // nothing unless the target is a root GameObject or on one.
            if (go != null)
                SceneManager.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);

        /// <summary>
        /// sortMode is ignored here; Unity sorts the result by instance ID when InstanceID is asked
        /// for.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object =>
            Find<T>(findObjectsInactive == FindObjectsInactive.Include).ToArray();

        public static T[] FindObjectsOfType<T>() where T : Object => Find<T>(false).ToArray();

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Find<T>(includeInactive).ToArray();

        public static T FindObjectOfType<T>() where T : Object => Find<T>(false).FirstOrDefault();

        private static IEnumerable<T> Find<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject root in SceneManager.AllRootObjects())
            {
                foreach (Transform t in root.transform.SelfAndDescendants())
                {
                    if (!includeInactive && !t.gameObject.activeInHierarchy)
                        continue;

                    if (t.gameObject is T go)
                        yield return go;

                    foreach (Component c in t.gameObject.Components)
                    {
                        if (c is T found)
                            yield return found;
                    }
                }
            }
        }
    }

    public enum FindObjectsInactive
    {
        Exclude,
        Include
    }
}
