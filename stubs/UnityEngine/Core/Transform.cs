// Stand-in for Unity's Transform and RectTransform: hierarchy and local/world placement.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;

        private Vector3 _localPosition = Vector3.zero;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal void CopyFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
            _parent = other._parent;
            Children.AddRange(other.Children);

            foreach (Transform child in Children)
                child._parent = this;

            if (_parent != null)
                _parent.Children[_parent.Children.IndexOf(other)] = this;
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root => _parent == null ? this : _parent.root;

        public IEnumerator GetEnumerator() => Children.ToArray().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (_parent == newParent)
                return;

            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            Scene oldScene = gameObject.scene;

            if (_parent != null)
                _parent.Children.Remove(this);
            else
                SceneManager.RemoveRoot(gameObject);

            _parent = newParent;

            if (_parent != null)
            {
                _parent.Children.Add(this);
            }
            else
            {
                gameObject.SceneRef = oldScene;
                SceneManager.AddRoot(gameObject);
            }

            // With worldPositionStays only position and rotation are restored and the local scale
            // is left as it was, unlike Unity, which also changes the local scale so the world
            // scale stays the same.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }

            if (wasActive != gameObject.activeInHierarchy)
                Runtime.OnActiveChanged(gameObject, wasActive);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => _localRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                if (t == other)
                    return true;
            }

            return false;
        }

        public Transform Find(string path)
        {
            Transform current = this;

            foreach (string part in path.Split('/'))
            {
                current = current.Children.Find(c => c.name == part);

                if (current == null)
                    return null;
            }

            return current;
        }

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

        public void LookAt(Transform target) => LookAt(target.position);

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;

            foreach (Transform child in Children.ToArray())
            {
                foreach (Transform t in child.SelfAndDescendants())
                    yield return t;
            }
        }
    }

    /// <summary>
    /// RectTransform adds nothing to Transform in this stub, unlike Unity's, which adds anchors, a
    /// pivot and a size.
    /// </summary>
    public class RectTransform : Transform
    {
    }
}
