// Stand-in for Unity's Rigidbody: velocity, gravity and forces integrated by the physics step.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate,
        Extrapolate
    }

    public class Rigidbody : Component
    {
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private RigidbodyInterpolation m_Interpolate = RigidbodyInterpolation.None;

        private Vector3 _linearVelocity;
        private Vector3 _angularVelocity;
        private Vector3 _acceleration;
        private Vector3 _velocityChange;

        public Rigidbody()
        {
            PhysicsWorld.Register(this);
        }

        public Vector3 linearVelocity
        {
            get => _linearVelocity;
            set => _linearVelocity = value;
        }

        /// <summary>Kept as data: the stand-in has no rotation dynamics.</summary>
        public Vector3 angularVelocity
        {
            get => _angularVelocity;
            set => _angularVelocity = value;
        }

        public bool useGravity
        {
            get => m_UseGravity;
            set => m_UseGravity = value;
        }

        public bool isKinematic
        {
            get => m_IsKinematic;
            set => m_IsKinematic = value;
        }

        public RigidbodyInterpolation interpolation
        {
            get => m_Interpolate;
            set => m_Interpolate = value;
        }

        /// <summary>Applied at the next physics step, as in Unity.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    _acceleration += force / m_Mass;
                    break;
                case ForceMode.Acceleration:
                    _acceleration += force;
                    break;
                case ForceMode.Impulse:
                    _velocityChange += force / m_Mass;
                    break;
                case ForceMode.VelocityChange:
                    _velocityChange += force;
                    break;
            }
        }

        internal bool IsLive => !IsDestroyed && GameObjectRef != null && !GameObjectRef.IsDestroyed && !GameObjectRef.IsAsset
            && GameObjectRef.activeInHierarchy;

        /// <summary>Adds gravity and the forces gathered since the last step to the velocity.</summary>
        internal void Integrate(float deltaTime)
        {
            if (m_UseGravity)
                _linearVelocity += Physics.gravity * deltaTime;

            // Unlike Unity, no linear damping is applied here. Unity's default linear damping is
            // zero, so only a body given damping would move differently from Unity.
            _linearVelocity += _acceleration * deltaTime + _velocityChange;
            ClearForces();
        }

        internal void ClearForces()
        {
            _acceleration = Vector3.zero;
            _velocityChange = Vector3.zero;
        }
    }
}
