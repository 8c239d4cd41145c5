// Stand-in for the physics engine: worlds of colliders and bodies, the step, queries and contact messages.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// One physics world: the default one (every scene without its own physics, stepped each fixed
    /// step) or that of a scene loaded with LocalPhysicsMode.Physics3D (stepped by Simulate only).
    /// </summary>
    internal sealed class PhysicsWorld
    {
        /// <summary>
        /// One fixed friction applies to every pair of colliders. PhysX takes friction from each
        /// collider's physic material, which defaults to 0.6 dynamic and static, and it also
        /// applies bounciness. Contacts here never bounce.
        /// </summary>
        private const float Friction = 0.6f;
        private const float TouchMargin = 0.02f;
        private const float Separation = 1e-4f;
        /// <summary>
        /// MoveController uses a fixed 45-degree slope limit. Unity's CharacterController reads
        /// slopeLimit, which is 45 by default, and also climbs steps up to stepOffset. This stub
        /// never climbs steps.
        /// </summary>
        private const float WalkableNormalY = 0.7071f;

        private static readonly List<Collider> _colliders = new List<Collider>();
        private static readonly List<Rigidbody> _bodies = new List<Rigidbody>();
        private static readonly Dictionary<SceneData, PhysicsWorld> _local = new Dictionary<SceneData, PhysicsWorld>();

        internal static readonly PhysicsWorld Default;

        private readonly SceneData _scene;
        private readonly Dictionary<(Rigidbody body, Collider other), Vector3> _contacts = new Dictionary<(Rigidbody, Collider), Vector3>();
        private List<(Collider a, Collider b)> _triggerPairs = new List<(Collider, Collider)>();

        static PhysicsWorld()
        {
            Default = new PhysicsWorld(null);
            // The default world steps on every fixed step, and nothing here turns that off.
            // Unity's Physics.simulationMode can instead leave stepping to scripts.
            Engine.PhysicsStepping += () => Default.Step(Time.fixedDeltaTime);
        }

        private PhysicsWorld(SceneData scene)
        {
            _scene = scene;
        }

        internal bool IsAlive => _scene == null || _scene.IsLoaded;

        internal static void Register(Collider collider) => _colliders.Add(collider);

        internal static void Register(Rigidbody body) => _bodies.Add(body);

        internal static PhysicsWorld ForScene(SceneData scene)
        {
            if (!_local.TryGetValue(scene, out PhysicsWorld world))
                _local[scene] = world = new PhysicsWorld(scene);

            return world;
        }

        /// <summary>The world an object is simulated in; null for assets and unloaded scenes.</summary>
        internal static PhysicsWorld Of(GameObject go)
        {
            if (go is null || go.IsDestroyed || go.IsAsset)
                return null;

            Scene scene = go.scene;

            if (!scene.isLoaded)
                return null;

            return scene.PhysicsMode == LocalPhysicsMode.Physics3D ? ForScene(scene.Data) : Default;
        }

        /// <summary>Enabled colliders on active objects of this world, in the order they were made.</summary>
        internal List<Collider> LiveColliders()
        {
            _colliders.RemoveAll(c => c.IsDestroyed);
            return _colliders.Where(c => c.IsLive && Of(c.gameObject) == this && c.TryGetShape(out _)).ToList();
        }

        private List<Rigidbody> LiveBodies()
        {
            _bodies.RemoveAll(b => b.IsDestroyed);
            return _bodies.Where(b => b.IsLive && Of(b.gameObject) == this).ToList();
        }

        private static Shape ShapeOf(Collider collider)
        {
            collider.TryGetShape(out Shape shape);
            return shape;
        }

        /// <summary>
        /// UseGlobal counts as Collide here. Unity resolves it from Physics.queriesHitTriggers,
        /// which is true by default but can be changed.
        /// </summary>
        private static bool Passes(Collider collider, int layerMask, QueryTriggerInteraction query) =>
            (layerMask & (1 << collider.gameObject.layer)) != 0
            && !(collider.isTrigger && query == QueryTriggerInteraction.Ignore);

        internal bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hitInfo = default;

            if (direction.sqrMagnitude < 1e-12f)
                return false;

            Vector3 unit = direction.normalized;
            float best = float.PositiveInfinity;

            foreach (Collider collider in LiveColliders())
            {
                if (!Passes(collider, layerMask, query))
                    continue;

                if (ShapeOf(collider).Raycast(origin, unit, maxDistance, out float distance, out Vector3 normal) && distance < best)
                {
                    best = distance;
                    hitInfo = new RaycastHit(collider, origin + unit * distance, normal, distance);
                }
            }

            return !float.IsPositiveInfinity(best);
        }

        internal List<Collider> Overlap(Shape query, int layerMask, QueryTriggerInteraction interaction) =>
            LiveColliders().Where(c => Passes(c, layerMask, interaction) && Geometry.Overlaps(query, ShapeOf(c))).ToList();

        /// <summary>One step: moves the bodies, then sends the collision and trigger messages.</summary>
        internal void Step(float deltaTime)
        {
            if (!IsAlive || deltaTime <= 0f)
                return;

            List<Collider> colliders = LiveColliders();
            Dictionary<Collider, Rigidbody> attached = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            Dictionary<Collider, Shape> shapes = colliders.ToDictionary(c => c, ShapeOf);
            List<Collider> solids = colliders.Where(c => !c.isTrigger).ToList();
            PruneContacts(solids, attached, shapes);

            var events = new List<PendingCollision>();

            foreach (Rigidbody body in LiveBodies())
            {
                if (body.isKinematic)
                {
                    body.ClearForces();
                    continue;
                }

                body.Integrate(deltaTime);
                List<Collider> own = solids.Where(c => ReferenceEquals(attached[c], body)).ToList();
                List<Collider> others = solids.Where(c => !ReferenceEquals(attached[c], body)).ToList();
                // Colliders on other bodies act as fixed obstacles. A hit stops this body, but the
                // other body is neither pushed nor given a share of momentum by mass, as PhysX
                // would do.
                MoveBody(body, own, others, attached, shapes, deltaTime, events);

                foreach (Collider moved in own)
                    shapes[moved] = ShapeOf(moved);
            }

            // The only contact messages sent are OnCollisionEnter, OnTriggerEnter and
            // OnTriggerExit. Unity also sends OnCollisionStay, OnCollisionExit and OnTriggerStay.
            foreach (PendingCollision pending in events)
                pending.Send();

            UpdateTriggers();
        }

        private void MoveBody(Rigidbody body, List<Collider> own, List<Collider> others, Dictionary<Collider, Rigidbody> attached,
            Dictionary<Collider, Shape> shapes, float deltaTime, List<PendingCollision> events)
        {
            Vector3 velocity = body.linearVelocity;

            if (own.Count == 0)
            {
                body.transform.position += velocity * deltaTime;
                return;
            }

            // A body that starts inside a collider is pushed out first.
            foreach (Collider mine in own)
            {
                foreach (Collider other in others)
                {
                    Shape shape = ShapeOf(mine);
                    Shape otherShape = shapes[other];

                    if (Geometry.Overlaps(shape, otherShape) && Geometry.Penetration(shape, otherShape, out Vector3 normal, out float depth))
                    {
                        body.transform.position += normal * (depth + Separation);
                        Touch(body, mine, other, attached[other], normal, Geometry.NearestPoint(ShapeOf(mine), otherShape), ref velocity, events);
                    }
                }
            }

            Vector3 remaining = velocity * deltaTime;

            for (int i = 0; i < 4 && remaining.sqrMagnitude > 1e-12f; i++)
            {
                if (!Sweep(own, others, shapes, remaining, out float fraction, out Collider mine, out Collider other, out Vector3 normal))
                {
                    body.transform.position += remaining;
                    break;
                }

                body.transform.position += remaining * fraction;
                Touch(body, mine, other, attached[other], normal, Geometry.NearestPoint(ShapeOf(mine), shapes[other]), ref velocity, events);
                remaining *= 1f - fraction;
                float into = Vector3.Dot(remaining, normal);

                if (into < 0f)
                    remaining -= normal * into;
            }

            body.linearVelocity = velocity;
        }

        /// <summary>
        /// Moves the body's colliders along motion in sub-steps no longer than half their thickness;
        /// at the first overlap, bisects for where it starts. Fraction is the free part of motion.
        /// </summary>
        private static bool Sweep(List<Collider> own, List<Collider> others, Dictionary<Collider, Shape> shapes, Vector3 motion,
            out float fraction, out Collider hitOwn, out Collider hitOther, out Vector3 normal)
        {
            fraction = 1f;
            hitOwn = null;
            hitOther = null;
            normal = Vector3.up;

            List<(Collider collider, Shape shape)> mine = own.Select(c => (c, ShapeOf(c))).ToList();
            Bounds swept = mine[0].shape.Bounds;

            foreach ((Collider _, Shape shape) in mine)
            {
                swept.Encapsulate(shape.Bounds);
                swept.Encapsulate(shape.Translated(motion).Bounds);
            }

            List<(Collider collider, Shape shape)> candidates = others
                .Select(c => (collider: c, shape: shapes[c]))
                .Where(x => x.shape.Bounds.Intersects(swept))
                .ToList();

            if (candidates.Count == 0)
                return false;

            float thickness = mine.Min(x => x.shape.Thickness);
            float stepLength = Mathf.Clamp(thickness * 0.5f, 0.005f, 0.05f);
            int steps = Mathf.Clamp(Mathf.CeilToInt(motion.magnitude / stepLength), 1, 256);

            for (int i = 1; i <= steps; i++)
            {
                float hi = i / (float)steps;

                if (!FirstOverlap(mine, candidates, motion * hi, out hitOwn, out hitOther))
                    continue;

                float lo = (i - 1) / (float)steps;

                for (int j = 0; j < 14; j++)
                {
                    float mid = (lo + hi) * 0.5f;

                    if (FirstOverlap(mine, candidates, motion * mid, out Collider midOwn, out Collider midOther))
                    {
                        hi = mid;
                        hitOwn = midOwn;
                        hitOther = midOther;
                    }
                    else
                    {
                        lo = mid;
                    }
                }

                fraction = lo;
                Geometry.Penetration(ShapeOf(hitOwn).Translated(motion * hi), shapes[hitOther], out normal, out _);
                return true;
            }

            return false;
        }

        private static bool FirstOverlap(List<(Collider collider, Shape shape)> mine, List<(Collider collider, Shape shape)> candidates,
            Vector3 offset, out Collider hitOwn, out Collider hitOther)
        {
            foreach ((Collider ownCollider, Shape ownShape) in mine)
            {
                Shape moved = ownShape.Translated(offset);

                foreach ((Collider otherCollider, Shape otherShape) in candidates)
                {
                    if (Geometry.Overlaps(moved, otherShape))
                    {
                        hitOwn = ownCollider;
                        hitOther = otherCollider;
                        return true;
                    }
                }
            }

            hitOwn = null;
            hitOther = null;
            return false;
        }

        /// <summary>
        /// A contact: takes the speed into the surface away (with friction on the rest) and, when
        /// the pair was not touching already, queues OnCollisionEnter for both sides.
        /// </summary>
        private void Touch(Rigidbody body, Collider mine, Collider other, Rigidbody otherBody, Vector3 normal, Vector3 point,
            ref Vector3 velocity, List<PendingCollision> events)
        {
            Vector3 before = velocity;
            float into = Vector3.Dot(velocity, normal);

            if (into < 0f)
            {
                velocity -= normal * into;
                Vector3 tangent = velocity - normal * Vector3.Dot(velocity, normal);
                float drop = -into * Friction;
                velocity -= tangent.magnitude <= drop ? tangent : tangent.normalized * drop;
            }

            if (!_contacts.ContainsKey((body, other)))
            {
                Vector3 otherVelocity = otherBody != null ? otherBody.linearVelocity : Vector3.zero;
                events.Add(new PendingCollision(body, mine, other, otherBody, before - otherVelocity, point, normal));
            }

            _contacts[(body, other)] = normal;
        }

        /// <summary>Forgets pairs that no longer touch, so touching again sends OnCollisionEnter again.</summary>
        private void PruneContacts(List<Collider> solids, Dictionary<Collider, Rigidbody> attached, Dictionary<Collider, Shape> shapes)
        {
            foreach (var ((body, other), normal) in _contacts.ToList())
            {
                bool touching = body.IsLive && Of(body.gameObject) == this && solids.Contains(other)
                    && solids.Any(c => ReferenceEquals(attached[c], body)
                        && Geometry.Overlaps(shapes[c].Translated(-normal * TouchMargin), shapes[other]));

                if (!touching)
                    _contacts.Remove((body, other));
            }
        }

        /// <summary>
        /// Sends OnTriggerEnter/Exit for trigger pairs that started/stopped overlapping, where one of
        /// the pair has a Rigidbody or is a CharacterController. A pair lost because a collider was
        /// disabled, deactivated or destroyed ends without OnTriggerExit, as in Unity.
        /// </summary>
        private void UpdateTriggers()
        {
            List<Collider> colliders = LiveColliders();
            Dictionary<Collider, Rigidbody> attached = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            Dictionary<Collider, Shape> shapes = colliders.ToDictionary(c => c, ShapeOf);
            var pairs = new List<(Collider a, Collider b)>();

            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];

                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider b = colliders[j];

                    if (!a.isTrigger && !b.isTrigger)
                        continue;

                    Rigidbody bodyA = attached[a];
                    Rigidbody bodyB = attached[b];

                    if (bodyA == null && bodyB == null && a is not CharacterController && b is not CharacterController)
                        continue;

                    if ((bodyA != null && bodyA == bodyB) || a.gameObject == b.gameObject)
                        continue;

                    if (Geometry.Overlaps(shapes[a], shapes[b]))
                        pairs.Add((a, b));
                }
            }

            var current = new HashSet<(Collider, Collider)>(pairs);
            var previous = new HashSet<(Collider, Collider)>(_triggerPairs);
            var live = new HashSet<Collider>(colliders);
            List<(Collider a, Collider b)> exited = _triggerPairs.Where(p => !current.Contains(p) && live.Contains(p.a) && live.Contains(p.b)).ToList();
            List<(Collider a, Collider b)> entered = pairs.Where(p => !previous.Contains(p)).ToList();
            _triggerPairs = pairs;

            foreach ((Collider a, Collider b) in exited)
            {
                SendTo(a, "OnTriggerExit", b);
                SendTo(b, "OnTriggerExit", a);
            }

            foreach ((Collider a, Collider b) in entered)
            {
                SendTo(a, "OnTriggerEnter", b);
                SendTo(b, "OnTriggerEnter", a);
            }
        }

        /// <summary>
        /// Moves a character controller by motion in sub-steps, pushing it out of every solid
        /// collider it enters; the contact normals give the collision flags.
        /// </summary>
        internal CollisionFlags MoveController(CharacterController controller, Vector3 motion)
        {
            Transform own = controller.transform;
            Shape start = ShapeOf(controller);
            Bounds swept = start.Bounds;
            swept.Encapsulate(start.Translated(motion).Bounds);
            swept.Expand(0.1f);

            List<Shape> candidates = LiveColliders()
                .Where(c => !c.isTrigger && c != controller && !c.transform.IsChildOf(own))
                .Select(ShapeOf)
                .Where(s => s.Bounds.Intersects(swept))
                .ToList();

            float stepLength = Mathf.Clamp(start.Radius * 0.5f, 0.01f, 0.1f);
            int steps = Mathf.Clamp(Mathf.CeilToInt(motion.magnitude / stepLength), 1, 64);
            Vector3 offset = Vector3.zero;
            CollisionFlags flags = CollisionFlags.None;

            for (int i = 0; i < steps; i++)
            {
                offset += motion / steps;

                for (int iteration = 0; iteration < 4; iteration++)
                {
                    Shape moved = start.Translated(offset);
                    float deepest = 0f;
                    Vector3 push = Vector3.zero;

                    foreach (Shape other in candidates)
                    {
                        if (Geometry.Overlaps(moved, other) && Geometry.Penetration(moved, other, out Vector3 normal, out float depth)
                            && depth > deepest)
                        {
                            deepest = depth;
                            push = normal;
                        }
                    }

                    if (deepest <= 0f)
                        break;

                    // Walkable ground (up to 45 degrees) lifts the capsule straight up, so it does not
                    // slide down slopes; anything steeper pushes it back along the normal.
                    if (push.y >= WalkableNormalY)
                        offset += Vector3.up * (deepest / push.y + Separation);
                    else
                        offset += push * (deepest + Separation);

                    if (push.y > 0.1f)
                        flags |= CollisionFlags.Below;
                    else if (push.y < -0.1f)
                        flags |= CollisionFlags.Above;
                    else
                        flags |= CollisionFlags.Sides;
                }
            }

            // No OnControllerColliderHit is sent here. Unity calls it during Move for each
            // collider the controller touches.
            own.position += offset;
            return flags;
        }

        /// <summary>Sends a message to the active and enabled behaviours of the collider's object and its Rigidbody's object.</summary>
        private static void SendTo(Collider collider, string message, object argument)
        {
            if (collider == null)
                return;

            var targets = new List<GameObject> { collider.gameObject };
            Rigidbody body = collider.attachedRigidbody;

            if (body != null && body.gameObject != collider.gameObject)
                targets.Add(body.gameObject);

            foreach (GameObject target in targets)
            {
                foreach (Behaviour behaviour in target.Components.OfType<Behaviour>().ToArray())
                {
                    if (behaviour.isActiveAndEnabled)
                        Messages.Send(behaviour, message, argument);
                }
            }
        }

        private readonly struct PendingCollision
        {
            private readonly Rigidbody _body;
            private readonly Collider _mine;
            private readonly Collider _other;
            private readonly Rigidbody _otherBody;
            private readonly Vector3 _relativeVelocity;
            private readonly Vector3 _point;
            private readonly Vector3 _normal;

            internal PendingCollision(Rigidbody body, Collider mine, Collider other, Rigidbody otherBody, Vector3 relativeVelocity,
                Vector3 point, Vector3 normal)
            {
                _body = body;
                _mine = mine;
                _other = other;
                _otherBody = otherBody;
                _relativeVelocity = relativeVelocity;
                _point = point;
                _normal = normal;
            }

            internal void Send()
            {
                if (_mine == null || _other == null)
                    return;

                SendTo(_mine, "OnCollisionEnter",
                    new Collision(_other, _otherBody, _relativeVelocity, new[] { new ContactPoint(_point, _normal) }));
                SendTo(_other, "OnCollisionEnter",
                    new Collision(_mine, _body, -_relativeVelocity, new[] { new ContactPoint(_point, -_normal) }));
            }
        }
    }
}
