using System;
using System.Linq;
using Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Movement.States
{
    /// <summary>
    /// State when player is crouched/ducked
    /// </summary>
    /// <remarks>
    /// Modifies character controller dimensions (height and center) to allow
    /// the player to pass under low obstacles.
    /// 
    /// When crouching, the character's movement is slowed and the collider is resized
    /// to fit in smaller spaces. When exiting crouch, the original collider dimensions
    /// are restored.
    /// </remarks>
    public class CrouchState : BaseMovementState<RunningStateSettings>
    {
        private const float CrouchHeight = 1f;

        /// <summary>
        /// Constructor for the CrouchState class.
        /// </summary>
        public CrouchState(RunningStateSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// Enters the crouch state.
        /// </summary>
        public override event Action<PlayerMovementContext> Entered;
        /// <summary>
        /// Exits the crouch state.
        /// </summary>
        public override event Action<PlayerMovementContext> Exited;
        /// <summary>
        /// Updates the crouch state.
        /// </summary>
        public override event Action<PlayerMovementContext> Updated;

        /// <summary>
        /// Public method for the CrouchState class.
        /// </summary>
        public override void Enter(PlayerMovementContext context)
        {
            base.Enter(context);
            // Height and center are both set so the capsule bottom stays at the feet. Example:
            // height 1 needs center y 0.5.
            context.CharacterController.height = CrouchHeight;
            context.CharacterController.center = new Vector3(context.OriginalCenter.x, CrouchHeight / 2, context.OriginalCenter.z);
            Entered?.Invoke(context);
        }

        /// <summary>
        /// Public method for the CrouchState class.
        /// </summary>
        public override void Update(PlayerMovementContext context)
        {
            Vector2 inputMove = context.InputSystem.MoveDirection;
            Vector3 desiredVelocity = new Vector3(inputMove.x, 0, inputMove.y).normalized * context.Speed;
            var horizontalVelocity = new Vector3(context.Velocity.x, 0, context.Velocity.z);
            var desiredHorizontal = new Vector3(desiredVelocity.x, 0, desiredVelocity.z);
            var newVelocity = Vector3.MoveTowards(horizontalVelocity, desiredHorizontal,
                                context.Acceleration * Time.deltaTime);
            context.Velocity = new Vector3(newVelocity.x, context.Velocity.y, newVelocity.z);

            ApplyGravity(context);
            Updated?.Invoke(context);

            CheckJumpBuffer(context);

            // A buffered jump may have just left this state; further transitions this frame would
            // override it.
            if (context.CurrentState != this)
                return;

            if (CheckCommonGroundedTransitions(context))
                return;

            // Releasing crouch does nothing until there is room to stand, so the player stays
            // crouched under low ceilings.
            if (!context.CrouchRequested && CanUncrouch(context))
            {
                if (inputMove.sqrMagnitude < 0.01f)
                {
                    context.TransitionTo(context.IdleState);
                }
                else
                {
                    // Running needs forward input on the move y axis and the stamina to start a run;
                    // otherwise the player walks.
                    if (context.RunRequested && context.InputSystem.MoveDirection.y > 0 && context.CanStartRunning)
                    {
                        context.TransitionTo(context.RunningState);
                    }
                    else
                    {
                        context.TransitionTo(context.WalkingState);
                    }
                }
            }
        }

        /// <summary>
        /// Public method for the CrouchState class.
        /// </summary>
        public override void Exit(PlayerMovementContext context)
        {
            context.CharacterController.height = context.OriginalHeight;
            context.CharacterController.center = context.OriginalCenter;
            Exited?.Invoke(context);
        }

        private bool CanUncrouch(PlayerMovementContext context)
        {
            var transform = context.CharacterController.transform;
            float radius = context.CharacterController.radius;
            // The capsule endpoints are the sphere centers of the full-height collider, each one
            // radius in from its ends.
            Vector3 origin = transform.position + context.OriginalCenter + Vector3.up *
                             (context.OriginalHeight / 2 - radius);
            Vector3 target = transform.position + context.OriginalCenter - Vector3.up *
                             (context.OriginalHeight / 2 - radius);

            // Triggers are ignored, so only solid geometry keeps the player crouched; the player's
            // own controller, on whatever layer, is none.
            return Physics.OverlapCapsule(origin, target, radius, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore)
                .All(c => c == context.CharacterController);
        }
    }
}
