// Stand-in for Unity's Collider, BoxCollider and SphereCollider: shapes placed by the transform.
namespace UnityEngine
{
    /// <summary>
    /// Only part of Unity's Collider is here: ClosestPoint, Raycast, material and contactOffset are
    /// not defined in this stub.
    /// </summary>
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public Collider()
        {
            PhysicsWorld.Register(this);
        }

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();

                    if (body != null)
                        return body;
                }

                return null;
            }
        }

        /// <summary>World-space box around the collider; empty when the collider is off.</summary>
        public Bounds bounds => IsLive && TryGetShape(out Shape shape) ? shape.Bounds : new Bounds(Vector3.zero, Vector3.zero);

        internal bool IsLive =>
            !IsDestroyed && GameObjectRef != null && !GameObjectRef.IsDestroyed && !GameObjectRef.IsAsset
            && m_Enabled && GameObjectRef.activeInHierarchy;

        internal virtual bool TryGetShape(out Shape shape)
        {
            shape = default;
            return false;
        }

        internal static float MaxAbs(Vector3 v) => Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        public Vector3 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        internal override bool TryGetShape(out Shape shape)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 half = Vector3.Scale(m_Size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z))) * 0.5f;
            shape = Shape.Box(transform.TransformPoint(m_Center), transform.rotation, half);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }

        internal override bool TryGetShape(out Shape shape)
        {
            shape = Shape.Sphere(transform.TransformPoint(m_Center), m_Radius * MaxAbs(transform.lossyScale));
            return true;
        }
    }
}
