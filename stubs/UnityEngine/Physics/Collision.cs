// Stand-in for Unity's Collision, ContactPoint and RaycastHit: what contacts and queries report.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; }

        /// <summary>Points out of the other collider, towards the object receiving the message.</summary>
        public Vector3 normal { get; }
    }

    /// <summary>
    /// Unity's Collision also has contactCount, impulse and GetContacts, which this stub does not
    /// define.
    /// </summary>
    public class Collision
    {
        private readonly ContactPoint[] _contacts;

        internal Collision(Collider collider, Rigidbody rigidbody, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            this.collider = collider;
            this.rigidbody = rigidbody;
            this.relativeVelocity = relativeVelocity;
            _contacts = contacts;
        }

        /// <summary>The collider that was hit.</summary>
        public Collider collider { get; }

        /// <summary>The Rigidbody that was hit; null for a static collider.</summary>
        public Rigidbody rigidbody { get; }

        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;

        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;

        public Vector3 relativeVelocity { get; }

        public ContactPoint[] contacts => (ContactPoint[])_contacts.Clone();

        public ContactPoint GetContact(int index) => _contacts[index];
    }

    /// <summary>
    /// Unity's RaycastHit also has triangleIndex and textureCoord, which this stub does not define.
    /// </summary>
    public struct RaycastHit
    {
        private Collider _collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            _collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider => _collider;

        public Rigidbody rigidbody => _collider != null ? _collider.attachedRigidbody : null;

        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                return body != null ? body.transform : _collider != null ? _collider.transform : null;
            }
        }
    }
}
