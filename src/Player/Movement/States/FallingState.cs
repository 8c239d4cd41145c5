using System;
using Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Movement.States
{
    /// <summary>
    /// State when player is in the air but not jumping
    /// </summary>
    /// <remarks>
    /// Occurs when player walks off a ledge or falls from a height. Implements:
    /// - Limited air control relative to ground movement
    /// - Coyote time for jump buffering after leaving ground
    /// - Fall speed clamped to a maximum
    /// 
    /// Transitions to grounded movement states when touching terrain.
    /// </remarks>
    public class FallingState : BaseMovementState<FallingStateSettings>
    {
        /// <summary>
        /// Constructor for FallingState class.
        /// </summary>
        public FallingState(FallingStateSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// Enters the falling state.
        /// </summary>
        public override event Action<PlayerMovementContext> Entered;
        /// <summary>
        /// Exits the falling state.
        /// </summary>
        public override event Action<PlayerMovementContext> Exited;
        /// <summary>
        /// Updates the falling state.
        /// </summary>
        public override event Action<PlayerMovementContext> Updated;

        /// <summary>
        /// Public method for the FallingState class.
        /// </summary>
        public override void Enter(PlayerMovementContext context)
        {
            // Falling keeps the speed of the previous state, so momentum carries over from walking
            // or running.
            var prevSpeed = context.Speed;
            base.Enter(context);
            context.MaxFallSpeed = Settings.MaxFallSpeed;
            context.Speed = prevSpeed;
            Entered?.Invoke(context);
        }

        /// <summary>
        /// Public method for the FallingState class.
        /// </summary>
        public override void Update(PlayerMovementContext context)
        {
            Vector2 inputMove = context.InputSystem.MoveDirection;
            Vector3 desiredVelocity = new Vector3(inputMove.x, 0, inputMove.y).normalized * 
                                      (context.Speed * Settings.AirControlMultiplier);
            var horizontalVelocity = new Vector3(context.Velocity.x, 0, context.Velocity.z);
            var desiredHorizontal = new Vector3(desiredVelocity.x, 0, desiredVelocity.z);
            var newVelocity = Vector3.MoveTowards(horizontalVelocity, desiredHorizontal,
                                context.Acceleration * Time.deltaTime * Settings.AirAccelerationMultiplier);
            context.Velocity = new Vector3(newVelocity.x, context.Velocity.y, newVelocity.z);

            ApplyGravity(context);
            Updated?.Invoke(context);

            CheckJumpBuffer(context);

            if (context.CurrentState != this)
                return;

            if (context.CharacterController.isGrounded)
            {
                // Landing always leads to walking or idle, even while run or crouch is held; those
                // states switch on from there.
                if (context.InputSystem.MoveDirection.sqrMagnitude > 0.01f)
                {
                    context.TransitionTo(context.WalkingState);
                }
                else
                {
                    context.TransitionTo(context.IdleState);
                }
            }
        }

        /// <summary>
        /// Public method for the FallingState class.
        /// </summary>
        public override void ApplyGravity(PlayerMovementContext context)
        {
            base.ApplyGravity(context);

            // Downward speed is limited to MaxFallSpeed. Example: MaxFallSpeed 20 turns a speed of
            // -25 into -20.
            if (context.Velocity.y < -context.MaxFallSpeed)
            {
                var velocity = context.Velocity;
                velocity.y = -context.MaxFallSpeed;
                context.Velocity = velocity;
            }
        }

        /// <summary>
        /// Public method for the FallingState class.
        /// </summary>
        public override void Exit(PlayerMovementContext context)
        {
            // Moving into zero gravity keeps the full velocity; only a normal landing damps it.
            if (!context.IsExitingToZeroGravity)
            {
                context.Velocity = context.Velocity * Settings.ExitVelocityMultiplier;
                // A small downward speed on landing keeps the controller grounded during the next
                // frame.
                context.Velocity = new Vector3(context.Velocity.x, -1f, context.Velocity.z);
            }

            Exited?.Invoke(context);
        }
    }
}
