/*
 * Free-floating movement in full 3D. On entry it turns existing horizontal momentum to point along
 * the facing direction. Each frame it steers velocity toward camera-relative input, using separate
 * acceleration and deceleration rates, with no gravity or jump buffering. On exit it switches back
 * to planar movement and sets the facing direction from the remaining horizontal velocity.
 */
using System;
using Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs;
using Game.Infrastructure.Utils;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Movement.States
{
    public class ZeroGravityState : BaseMovementState<ZeroGravityStateSettings>
    {
        private float _originalGravity;

        public ZeroGravityState(ZeroGravityStateSettings settings) : base(settings)
        {
        }

        public override event Action<PlayerMovementContext> Entered;
        public override event Action<PlayerMovementContext> Exited;
        public override event Action<PlayerMovementContext> Updated;

        public override void Enter(PlayerMovementContext context)
        {
            base.Enter(context);
            
            context.UseFull3DMovement = true;
            // Entering this state ends any pending exit-to-zero-gravity phase.
            context.IsExitingToZeroGravity = false;
            
            var initialVelocity = context.Velocity;
            var horizontalVelocity = new Vector3(initialVelocity.x, 0, initialVelocity.z);
            var forward = new Vector3(context.CurrentForward.x, 0, context.CurrentForward.z);
            
            // Re-aims only when both vectors have length; speed and vertical velocity are kept, so
            // velocity (3,2,4) with forward (0,0,1) becomes (0,2,5).
            if (horizontalVelocity.sqrMagnitude > 0.001f && forward.sqrMagnitude > 0.001f)
            {
                var speed = horizontalVelocity.magnitude;
                forward.Normalize();
                initialVelocity.x = forward.x * speed;
                initialVelocity.z = forward.z * speed;
                context.Velocity = initialVelocity;
            }

            Entered?.Invoke(context);
        }

        public override void Update(PlayerMovementContext context)
        {
            var moveInput = context.InputSystem.MoveDirection;
            
            var cameraForward = context.CameraTransform.forward;
            var cameraRight = context.CameraTransform.right;

            // Camera forward includes pitch, so looking up and pressing forward moves upward;
            // normalizing keeps diagonals no faster before the multiplier scales the result.
            var targetVelocity = (cameraForward * moveInput.y + cameraRight * moveInput.x).normalized * context.Speed * Settings.ZeroGravitySpeedMultiplier;

            var currentSpeed = context.Velocity.magnitude;
            // Uses Acceleration only when the target is faster than the current speed; otherwise,
            // including when there is no input and the target is zero, it slows at
            // Settings.Deceleration.
            var targetAcceleration = targetVelocity.magnitude > currentSpeed ? context.Acceleration : Settings.Deceleration;
            context.Velocity = Vector3.MoveTowards(context.Velocity, targetVelocity, targetAcceleration * Time.deltaTime);

            Updated?.Invoke(context);
        }

        public override void Exit(PlayerMovementContext context)
        {
            context.UseFull3DMovement = false;
            
            var horizontalVelocity = context.Velocity;
            horizontalVelocity.y = 0;
            // Only sets the facing direction when there is noticeable horizontal motion, so a
            // near-zero vector is never normalized.
            if (horizontalVelocity.sqrMagnitude > 0.001f)
            {
                context.CurrentForward = horizontalVelocity.normalized;
            }
            
            Exited?.Invoke(context);
        }

        public override void ApplyGravity(PlayerMovementContext context)
        {
        }

        public override void CheckJumpBuffer(PlayerMovementContext context)
        {
        }
    }
}
