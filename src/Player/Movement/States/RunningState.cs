/*
 * Ground running state. Each frame it eases horizontal velocity toward the input direction at
 * context.Speed, keeps the vertical component for gravity, and then picks the next state. After
 * the jump buffer check it stops if that check already switched state. Otherwise it falls back to
 * idle or walking once forward input, the run request or stamina is gone.
 */
using System;
using Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs;
using Game.Infrastructure.Utils;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Movement.States
{
    public class RunningState : BaseMovementState<RunningStateSettings>
    {
        public RunningState(RunningStateSettings settings) : base(settings)
        {
        }

        public override event Action<PlayerMovementContext> Entered;
        public override event Action<PlayerMovementContext> Exited;
        public override event Action<PlayerMovementContext> Updated;

        public override void Enter(PlayerMovementContext context)
        {
            base.Enter(context);
            Entered?.Invoke(context);
        }

        public override void Update(PlayerMovementContext context)
        {
            var moveInput = context.InputSystem.MoveDirection;
            // Normalizing keeps diagonal input from being faster and lifts partial stick input to
            // full Speed; zero input stays zero.
            var targetVelocity = new Vector3(moveInput.x, 0, moveInput.y).normalized * context.Speed;
            
            var currentGroundedVelocity = new Vector3(context.Velocity.x, 0, context.Velocity.z);
            var targetVelocity2D = new Vector3(targetVelocity.x, 0, targetVelocity.z);
            // MoveTowards limits the change per frame to Acceleration times deltaTime; for
            // example, an acceleration of 20 at 0.02 s allows at most 0.4 units/s of change.
            var groundedVelocity = Vector3.MoveTowards(currentGroundedVelocity, targetVelocity2D, context.Acceleration * Time.deltaTime);
            
            context.Velocity = new Vector3(groundedVelocity.x, context.Velocity.y, groundedVelocity.z);
            
            ApplyGravity(context);
            
            Updated?.Invoke(context);

            CheckJumpBuffer(context);

            // CheckJumpBuffer may already have moved to another state; going on would start a
            // second transition from a state that has already exited.
            if (context.CurrentState != this)
                return;
            
            if (CheckCommonGroundedTransitions(context))
                return;

            // Idle requires near-zero input (length under 0.1) and a grounded controller; while
            // airborne with no input the state stays as it is.
            if (moveInput.sqrMagnitude < 0.01f && context.CharacterController.isGrounded)
            {
                context.TransitionTo(context.IdleState);
            }
            else if (context.InputSystem.MoveDirection.y <= 0 || !context.RunRequested || !context.HasStamina)
            {
                // Reached when input is not pushing forward, running is no longer requested, or
                // stamina is empty.
                context.TransitionTo(context.WalkingState);
            }
        }

        public override void Exit(PlayerMovementContext context)
        {
            Exited?.Invoke(context);
        }
    }
}
