// Stand-in for Unity's CharacterController: an upright capsule moved by Move, sliding along colliders.
using System;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public class CharacterController : Collider
    {
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private Vector3 m_Center = Vector3.zero;

        private bool _isGrounded;
        private Vector3 _velocity;

        public float height
        {
            get => m_Height;
            set => m_Height = value;
        }

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        /// <summary>Whether the last Move ended touching something below.</summary>
        public bool isGrounded => _isGrounded;

        /// <summary>The speed the last Move actually achieved.</summary>
        public Vector3 velocity => _velocity;

        /// <summary>
        /// Moves by motion without entering solid colliders: the capsule is pushed back out along
        /// each contact's normal, so it slides along walls and stands on floors.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            PhysicsWorld world = IsLive ? PhysicsWorld.Of(gameObject) : null;

            if (world == null)
                return CollisionFlags.None;

            Vector3 start = transform.position;
            CollisionFlags flags = world.MoveController(this, motion);
            _velocity = (transform.position - start) / Time.deltaTime;
            _isGrounded = (flags & CollisionFlags.Below) != 0;
            return flags;
        }

        internal override bool TryGetShape(out Shape shape)
        {
            Vector3 scale = transform.lossyScale;
            float r = m_Radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
            float h = Mathf.Max(m_Height * Mathf.Abs(scale.y), 2f * r);
            Vector3 c = transform.TransformPoint(m_Center);
            Vector3 half = Vector3.up * (h * 0.5f - r);
            shape = Shape.Capsule(c - half, c + half, r);
            return true;
        }
    }
}
