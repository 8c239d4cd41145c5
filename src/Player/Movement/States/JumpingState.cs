using System;
using UnityEngine;
using Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs;

namespace Game.Infrastructure.Core.Player.Movement.States
{
    /// <summary>
    /// State for when player is jumping
    /// </summary>
    /// <remarks>
    /// Implements timed jump mechanics with:
    /// - Coyote time (allowing jumps shortly after leaving ground)
    /// - Jump buffering (queuing jump input before landing)
    /// - Upward velocity cut off after the jump duration
    /// - Speed multiplier during jump
    /// 
    /// The jump sets an upward velocity on entry and stops further rise
    /// once the configured jump duration has passed.
    /// </remarks>
    public class JumpingState : BaseMovementState<JumpingStateSettings>
    {
        private float _jumpStartTime;
        private bool _hasCutJumpRise;

        /// <summary>
        /// Constructor for the JumpingState class.
        /// </summary>
        public JumpingState(JumpingStateSettings settings) : base(settings)
        {
        }
        
        /// <summary>
        /// Enters the jumping state.
        /// </summary>
        public override event Action<PlayerMovementContext> Entered;
        /// <summary>
        /// Exits the jumping state.
        /// </summary>
        public override event Action<PlayerMovementContext> Exited;
        /// <summary>
        /// Updates the jumping state.
        /// </summary>
        public override event Action<PlayerMovementContext> Updated;

        /// <summary>
        /// Enters the jumping state.
        /// </summary>
        public override void Enter(PlayerMovementContext context)
        {
            // These values are read before base.Enter overwrites them with the jump settings.
            var prevJumpRotationSpeed = context.JumpRotationSpeed;
            var prevSpeed = context.Speed;

            base.Enter(context);
            // The jump turns at the JumpRotationSpeed of the state it came from, not the jump
            // settings' own rotation speed.
            context.RotationSpeed = prevJumpRotationSpeed;
            _jumpStartTime = Time.time;
            _hasCutJumpRise = false;
            // Any current vertical speed is replaced, so a coyote jump while falling still gets
            // the full JumpForce.
            context.Velocity = new Vector3(context.Velocity.x, context.JumpForce, context.Velocity.z);
            context.Jumped = true;

            context.LastJumpPerformedTime = Time.time;

            context.Speed = prevSpeed * Settings.SpeedMultiplier;
            // Each jump costs a fixed 15 stamina; entry checks only that some stamina remains, not
            // that 15 are available.
            context.Stamina.ConsumeStamina(15f);
            Entered?.Invoke(context);
        }
        
        /// <summary>
        /// Updates the jumping state.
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

            // The rise is cut once, when JumpDuration runs out, which caps jump height whatever
            // the remaining upward speed.
            if (Time.time - _jumpStartTime > Settings.JumpDuration && !_hasCutJumpRise)
            {
                _hasCutJumpRise = true;

                if (context.Velocity.y > 0)
                {
                    context.Velocity = new Vector3(context.Velocity.x, 0, context.Velocity.z);
                }
            }

            ApplyGravity(context);
            Updated?.Invoke(context);

            // The small margin keeps the speed near zero at the top of the jump from counting as
            // falling.
            if (context.Velocity.y < -0.1f)
            {
                context.TransitionTo(context.FallingState);
            }
        }

        /// <summary>
        /// Exits the jumping state.
        /// </summary>
        public override void Exit(PlayerMovementContext context)
        {
            Exited?.Invoke(context);
        }
    }
}
