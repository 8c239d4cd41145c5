using System;
using Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Movement.States
{
    /// <summary>
    /// Abstract class for all movement states in the player movement system
    /// </summary>
    /// <remarks>
    /// Implements the State pattern to organize different movement behaviors.
    /// Contains common movement logic and shared functionality for all movement states.
    /// Specific movement states (walking, running, etc.) inherit from this class
    /// and override the base methods to implement their specific behaviors.
    /// The context is passed to each method.
    /// </remarks>
    public abstract class BaseMovementState<T> : IMovementState where T : MovementStateSettings
    {
        /// <summary>
        /// Event invoked when the state is entered.
        /// </summary>
        public abstract event Action<PlayerMovementContext> Entered;
        /// <summary>
        /// Event invoked when the state is exited.
        /// </summary>
        public abstract event Action<PlayerMovementContext> Exited;
        /// <summary>
        /// Event invoked when the state is updated.
        /// </summary>
        public abstract event Action<PlayerMovementContext> Updated;

        /// <summary>
        /// Gets the movement state settings.
        /// </summary>
        protected T Settings { get; private set; }

        /// <summary>
        /// Constructor for the MovementState class.
        /// </summary>
        protected BaseMovementState(T settings)
        {
            Settings = settings;
        }

        /// <summary>
        /// Enters the movement state.
        /// </summary>
        public virtual void Enter(PlayerMovementContext context)
        {
            // Each state loads its own movement values on entry; subclasses that need the previous
            // values must save them before calling this.
            context.Speed = Settings.Speed;
            context.Acceleration = Settings.Acceleration;
            context.Gravity = Settings.Gravity;
            context.RotationSpeed = Settings.RotationSpeed;
            context.JumpRotationSpeed = Settings.JumpRotationSpeed;
        }

        /// <summary>
        /// Updates the movement state.
        /// </summary>
        public abstract void Update(PlayerMovementContext context);

        /// <summary>
        /// Exits the movement state.
        /// </summary>
        public abstract void Exit(PlayerMovementContext context);

        /// <summary>
        /// Applies gravity to the character.
        /// </summary>
        public virtual void ApplyGravity(PlayerMovementContext context)
        {
            // Each frame on the ground renews the coyote time window.
            if (context.CharacterController.isGrounded)
            {
                context.LastGroundedTime = Time.time;

                if (context.Velocity.y < 0)
                {
                    // A small constant downward speed keeps the controller pressed to the ground
                    // so isGrounded stays reliable on slopes and steps.
                    context.Velocity = new Vector3(context.Velocity.x, -3f, context.Velocity.z);
                }
            }
            else
            {
                var velocity = context.Velocity;
                velocity.y += context.Gravity * Time.deltaTime;
                context.Velocity = velocity;
                // Records the latest airborne vertical speed, which is the impact speed when the
                // character lands.
                context.LandingSpeed = context.Velocity.y;
            }
        }

        /// <summary>
        /// Checks if the jump buffer has expired and attempts a jump if appropriate.
        /// </summary>
        public virtual void CheckJumpBuffer(PlayerMovementContext context)
        {
            if (!context.IsJumpBuffered)
                return;

            // An expired buffer is cleared here as well, so a late press cannot start a jump.
            if (Time.time - context.JumpBufferStartTime > context.JumpBufferTime)
            {
                context.IsJumpBuffered = false;
                return;
            }

            bool canStillJump = context.CharacterController.isGrounded ||
                                (Time.time - context.LastGroundedTime <= context.CoyoteTime);

            // A jump cannot restart while one is already in progress; the buffer stays set until
            // it expires or is used.
            if (context.CurrentState == context.JumpingState)
                return;

            // Without stamina the buffer stays, so the jump can still happen if stamina returns
            // within the buffer time.
            if (canStillJump && context.HasStamina)
            {
                context.IsJumpBuffered = false;
                context.TransitionTo(context.JumpingState);
            }
        }

        protected bool CheckCommonGroundedTransitions(PlayerMovementContext context)
        {
            // Falling needs downward speed, so rising while off the ground does not count as
            // falling.
            if (!context.CharacterController.isGrounded && context.Velocity.y < 0)
            {
                context.TransitionTo(context.FallingState);
                return true;
            }

            if (context.CrouchRequested && context.CurrentState != context.CrouchState)
            {
                context.TransitionTo(context.CrouchState);
                return true;
            }

            return false;
        }
    }
}
