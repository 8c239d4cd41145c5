/*
 * Each physics step on the owning client, checks whether the player overlaps an enabled
 * GravityZone. If it does, normal gravity is set on the movement component; otherwise zero gravity
 * is set.
 */
using Game.Infrastructure.Core.Player.Movement;
using Game.Infrastructure.Core.Space;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Triggers.Gravity
{
    public class PlayerGravityStateTrigger : NetworkBehaviour
    {
        [SerializeField] private PlayerMovement _playerMovement;

        private int _count;
        private SphereCollider _collider;
        private Collider[] _colliders;

        public override void OnStartLocalPlayer()
        {
            _collider = GetComponent<SphereCollider>();
            // Overlap results are written into this buffer of 30, so any overlaps beyond 30 are
            // not examined.
            _colliders = new Collider[30];
        }

        [ClientCallback]
        private void FixedUpdate()
        {
            if (!NetworkClient.active) return;
            if (!isLocalPlayer) return;

            var scene = gameObject.scene.GetPhysicsScene();
            // The query runs in the player's own physics scene with all layers. Trigger colliders
            // are included, since zones can be triggers.
            var count = scene.OverlapSphere(transform.position, _collider.radius, _colliders,
                -1, QueryTriggerInteraction.Collide);

            for (var i = 0; i < count; i++)
            {
                if (_colliders[i].TryGetComponent(out GravityZone zone))
                    if (zone.Enabled)
                    {
                        // The first enabled zone is enough to end the search.
                        _playerMovement.SetZeroGravityState(false);
                        return;
                    }
            }

            _playerMovement.SetZeroGravityState(true);
        }
    }
}
