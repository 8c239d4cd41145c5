// Stand-in for Unity's GameObject: components, active state, layer, tag and scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal Scene SceneRef;
        internal bool IsAsset;

        [SerializeField] private bool m_IsActive = true;
        [SerializeField] private int m_Layer;
        [SerializeField] private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Components.Add(new Transform { GameObjectRef = this });
            SceneManager.AddNew(this);

            foreach (Type type in components)
                AddComponent(type);
        }

        public Transform transform => (Transform)Components[0];

        public GameObject gameObject => this;

        public Scene scene => transform.root.gameObject.SceneRef;

        public int layer
        {
            get => m_Layer;
            // Any value is stored here; Unity logs an error for a layer outside 0 to 31 and keeps
            // the old one.
            set => m_Layer = value;
        }

        public string tag
        {
            get => m_Tag;
            // Any string is accepted here; Unity throws when the tag is not defined in the Tag
            // Manager.
            set => m_Tag = value;
        }

        public bool CompareTag(string tag) => m_Tag == tag;

        public bool activeSelf => m_IsActive;

        public bool activeInHierarchy => m_IsActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_IsActive == value)
                return;

            bool wasActive = activeInHierarchy;
            m_IsActive = value;
            Runtime.OnActiveChanged(this, wasActive);
        }

        internal void SetActiveSilently(bool value) => m_IsActive = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.GameObjectRef = this;

            if (component is Transform transformComponent)
            {
                Transform old = transform;
                transformComponent.CopyFrom(old);
                Components[0] = transformComponent;
                return transformComponent;
            }

            Components.Add(component);
            Runtime.OnComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() => transform.GetComponent<T>();

        public Component GetComponent(Type type) => transform.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => transform.TryGetComponent(out component);

        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>(bool includeInactive = false) => transform.GetComponentInParent<T>(includeInactive);

        public T[] GetComponents<T>() => transform.GetComponents<T>();

        /// <summary>
        /// Names are compared whole here; Unity reads a '/' in the name as a path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject root in SceneManager.AllRootObjects())
            {
                foreach (Transform t in root.transform.SelfAndDescendants())
                {
                    if (t.gameObject.activeInHierarchy && t.name == name)
                        return t.gameObject;
                }
            }

            return null;
        }
    }
}
