/*
 * On the server, each FixedUpdate sets the Rigidbody's useGravity from a zero-gravity counter and
 * an overlap query. The grabbed flag is a SyncVar, and its hook toggles the grabbed VFX on every
 * client.
 */
using Game.Infrastructure.Core.Space;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Gravity
{
    /// <summary>
    /// Each physics tick on the server, an item falls only while an enabled gravity zone overlaps
    /// it and nothing forces it weightless; elsewhere it floats.
    /// </summary>
    public class ItemGravityStateTrigger : NetworkBehaviour, IGravityAffectable
    {
        [SerializeField] private float _zoneCheckRadius = 0.25f;
        [SerializeField] private GameObject _grabbedVfx;

        [SyncVar(hook = nameof(OnGrabbedChanged))]
        private bool _isGrabbed;

        /// <summary>
        /// Reused buffer. Overlaps beyond 30 colliders are dropped, so a zone past that count goes
        /// unseen.
        /// </summary>
        private readonly Collider[] _colliders = new Collider[30];
        /// <summary>
        /// Counts enable calls so they nest, and clamps at zero. Example: enable, enable, disable
        /// leaves 1, so the item stays weightless.
        /// </summary>
        private int _forcedZeroGravityModifiers;

        /// <summary>
        /// Unity's overloaded null check makes this false once the object is destroyed.
        /// </summary>
        public bool IsAlive() => this != null && gameObject != null;

        [Server]
        public void SetForcedZeroGravity(bool enable) =>
            _forcedZeroGravityModifiers = Mathf.Max(0, _forcedZeroGravityModifiers + (enable ? 1 : -1));

        [Server]
        public void SetGrabbedVFX(bool enable) => _isGrabbed = enable;

        [ServerCallback]
        private void FixedUpdate()
        {
            if (!TryGetComponent(out Rigidbody body))
                return;

            body.useGravity = _forcedZeroGravityModifiers == 0 && IsInGravityZone();
        }

        private bool IsInGravityZone()
        {
            // Queries the object's own scene physics, so items in the station's local physics
            // scene are found. Trigger colliders count as zones.
            int count = gameObject.scene.GetPhysicsScene().OverlapSphere(transform.position, _zoneCheckRadius, _colliders,
                -1, QueryTriggerInteraction.Collide);

            for (var i = 0; i < count; i++)
            {
                if (_colliders[i].TryGetComponent(out GravityZone zone) && zone.Enabled)
                    return true;
            }

            return false;
        }

        private void OnGrabbedChanged(bool _, bool isGrabbed)
        {
            if (_grabbedVfx != null)
                _grabbedVfx.SetActive(isGrabbed);
        }
    }
}
