using System;
using Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Movement.States
{
    /// <summary>
    /// State when player is standing still
    /// </summary>
    public class IdleState : BaseMovementState<IdleStateSettings>
    {
        /// <summary>
        /// Public method for the IdleState class.
        /// </summary>
        public IdleState(IdleStateSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// Enters the idle state.
        /// </summary>
        public override event Action<PlayerMovementContext> Entered;
        /// <summary>
        /// Exits the idle state.
        /// </summary>
        public override event Action<PlayerMovementContext> Exited;
        /// <summary>
        /// Updates the idle state.
        /// </summary>
        public override event Action<PlayerMovementContext> Updated;

        /// <summary>
        /// Public method for the IdleState class.
        /// </summary>
        public override void Enter(PlayerMovementContext context)
        {
            base.Enter(context);
            Entered?.Invoke(context);
        }

        /// <summary>
        /// Public method for the IdleState class.
        /// </summary>
        public override void Update(PlayerMovementContext context)
        {
            // Horizontal speed slows to zero at the state's acceleration rate, while vertical
            // speed is left for gravity.
            var horizontalVelocity = new Vector3(context.Velocity.x, 0, context.Velocity.z);
            var newVelocity = Vector3.MoveTowards(horizontalVelocity, Vector3.zero,
                                context.Acceleration * Time.deltaTime);
            context.Velocity = new Vector3(newVelocity.x, context.Velocity.y, newVelocity.z);

            ApplyGravity(context);
            Updated?.Invoke(context);

            CheckJumpBuffer(context);

            // A buffered jump may have switched state already; stop so this idle update cannot
            // override it.
            if (context.CurrentState != this)
                return;

            if (CheckCommonGroundedTransitions(context))
                return;

            // Movement input starts walking only on the ground; falling is handled by the shared
            // checks above.
            if (context.InputSystem.MoveDirection.sqrMagnitude > 0.01f && context.CharacterController.isGrounded)
            {
                context.TransitionTo(context.WalkingState);
            }
        }

        /// <summary>
        /// Public method for the IdleState class.
        /// </summary>
        public override void Exit(PlayerMovementContext context)
        {
            Exited?.Invoke(context);
        }
    }
}
