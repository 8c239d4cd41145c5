/*
 * Gravity gun use action. While a player holds use, it forces zero gravity and a grab effect onto
 * gravity-affectable objects inside a cone in front of the player's head, and releases them once
 * they leave the cone or use ends. StartUse creates the per-player entries, and UpdateUse must
 * come after it because it indexes both maps directly. StopUse and CompleteUse release every
 * caught target and drop the aim entry. Both maps are keyed by SteamPlayer, so one action instance
 * can track several players. GravityGunData has no fields.
 */
using System;
using System.Collections.Generic;
using Game.Infrastructure.Core.Gravity;
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Client;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World.Actions.GravityGun
{
    [Serializable]
    public class GravityGunData : ItemStateData
    {

    }

    [Serializable]
    public class GravityGunUseAction : ItemUseAction
    {
        [SerializeField] private float _range = 15f;
        [SerializeField] private float _coneAngle = 45f;
        [SerializeField] private LayerMask _affectableLayers;
        [SerializeField] private LayerMask _obstacleLayers;
        
        /// <summary>
        /// Holds the targets each player currently has caught; UpdateUse compares this set with the
        /// targets found in the current frame.
        /// </summary>
        [NonSerialized]
        private Dictionary<SteamPlayer, HashSet<IGravityAffectable>> _caughtTargetsMap = new();
        [NonSerialized]
        private Dictionary<SteamPlayer, Transform> _firePointsMap = new();
        
        [NonSerialized]
        private Collider[] _colliders = new Collider[50];

        public override bool CanUse(SteamPlayer steamPlayer, NetworkBehaviour target) => true;

        public override void StartUse(SteamPlayer steamPlayer, NetworkBehaviour target)
        {
            if (!_caughtTargetsMap.ContainsKey(steamPlayer))
            {
                _caughtTargetsMap[steamPlayer] = new HashSet<IGravityAffectable>();
            }

            // A player who already has a fire point keeps it, and the head transform lookup is
            // skipped.
            if (_firePointsMap.ContainsKey(steamPlayer))
                return;

            var lookController = steamPlayer.GetComponent<PlayerLookController>();
            if (lookController != null && lookController.HeadTransform != null)
            {
                _firePointsMap[steamPlayer] = lookController.HeadTransform;
            }
            else
            {
                _firePointsMap[steamPlayer] = steamPlayer.transform;
            }
        }
        
        public override void UpdateUse(SteamPlayer steamPlayer, NetworkBehaviour target)
        {
            // Only the server changes gravity on targets; on clients the method returns early.
            if (!NetworkServer.active)
                return;

            var currentTargets = _caughtTargetsMap[steamPlayer];
            var firePoint = _firePointsMap[steamPlayer];
            
            var origin = firePoint.position;
            var forward = firePoint.forward;
            
            var scene = steamPlayer.gameObject.scene;
            var physicsScene = scene.GetPhysicsScene();

            // The query runs in the physics scene of the player's own scene, so objects in other
            // loaded scenes are not found.
            int hitCount = physicsScene.OverlapSphere(origin, _range, _colliders, _affectableLayers, QueryTriggerInteraction.Collide);
            
            var frameTargets = new HashSet<IGravityAffectable>();

            for (int i = 0; i < hitCount; i++)
            {
                var affectable = _colliders[i].GetComponentInParent<IGravityAffectable>();

                // Colliders with no IGravityAffectable parent are skipped, and so is the player's
                // own body.
                if (affectable == null || affectable.gameObject == steamPlayer.gameObject)
                    continue;

                Vector3 targetPos = _colliders[i].bounds.center;
                
                Vector3 directionToTarget = (targetPos - origin).normalized;
                float angle = Vector3.Angle(forward, directionToTarget);

                // _coneAngle is the full width of the cone, so the default of 45 accepts targets
                // up to 22.5 degrees off the aim direction.
                if (angle > _coneAngle / 2f)
                    continue;

                float distanceToTarget = Vector3.Distance(origin, targetPos);

                bool hasObstacle = false;

                // Line of sight: any obstacle-layer hit short of the target blocks it, unless that
                // hit is the target's own collider or the player.
                if (physicsScene.Raycast(origin, directionToTarget, out var rayHit, distanceToTarget, _obstacleLayers, QueryTriggerInteraction.Ignore))
                {
                    if (rayHit.collider != _colliders[i] && rayHit.collider.gameObject != steamPlayer.gameObject)
                    {
                        hasObstacle = true;
                    }
                }

                if (!hasObstacle)
                {
                    frameTargets.Add(affectable);

                    // Gravity and the effect are switched on only in the first frame a target is
                    // caught, not on every update.
                    if (!currentTargets.Contains(affectable))
                    {
                        currentTargets.Add(affectable);
                        affectable.SetForcedZeroGravity(true);
                        affectable.SetGrabbedVFX(true);
                    }
                }
            }

            // Removals are collected first because a HashSet cannot be changed while it is being
            // enumerated.
            var toRemove = new List<IGravityAffectable>();
            foreach (var caughtTarget in currentTargets)
            {
                bool isAlive = caughtTarget != null && caughtTarget.IsAlive();

                if (!isAlive || !frameTargets.Contains(caughtTarget))
                {
                    toRemove.Add(caughtTarget);
                    // Destroyed or dead targets are dropped without any calls being made on them.
                    if (isAlive)
                    {
                        caughtTarget.SetForcedZeroGravity(false);
                        caughtTarget.SetGrabbedVFX(false);
                    }
                }
            }

            foreach (var removedTarget in toRemove)
            {
                currentTargets.Remove(removedTarget);
            }
        }

        public override void StopUse(SteamPlayer steamPlayer, NetworkBehaviour target)
        {
            ReleaseAll(steamPlayer);
        }

        public override void CompleteUse(SteamPlayer steamPlayer, NetworkBehaviour target)
        {
            ReleaseAll(steamPlayer);
        }
        
        private void ReleaseAll(SteamPlayer steamPlayer)
        {
            if (_caughtTargetsMap.TryGetValue(steamPlayer, out var targets))
            {
                foreach (var target in targets)
                {
                    if (target != null && target.IsAlive())
                    {
                        target.SetForcedZeroGravity(false);
                        target.SetGrabbedVFX(false);
                    }
                }
                targets.Clear();
            }
            
            // Removing the fire point makes the next StartUse look up the head transform again.
            _firePointsMap.Remove(steamPlayer);
        }
    }
}
