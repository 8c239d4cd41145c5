/*
 * Ground walking state that uses the running settings type and the same velocity update as
 * RunningState. It eases horizontal velocity toward camera-independent input at context.Speed and
 * applies gravity. It then checks the jump buffer and the shared grounded transitions. It differs
 * from running only in its exits: it goes idle on no input while grounded, and it starts a run
 * only when all the running conditions hold.
 */
using System;
using Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs;
using Game.Infrastructure.Utils;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Movement.States
{
    public class WalkingState : BaseMovementState<RunningStateSettings>
    {
        public WalkingState(RunningStateSettings settings) : base(settings)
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
            // Normalized so diagonal input is no faster and partial input still aims at full
            // Speed.
            var targetVelocity = new Vector3(moveInput.x, 0, moveInput.y).normalized * context.Speed;
            
            var currentGroundedVelocity = new Vector3(context.Velocity.x, 0, context.Velocity.z);
            var targetVelocity2D = new Vector3(targetVelocity.x, 0, targetVelocity.z);
            // Horizontal speed changes by at most Acceleration times deltaTime per frame; vertical
            // velocity is carried over untouched and left to ApplyGravity.
            var groundedVelocity = Vector3.MoveTowards(currentGroundedVelocity, targetVelocity2D, context.Acceleration * Time.deltaTime);
            
            context.Velocity = new Vector3(groundedVelocity.x, context.Velocity.y, groundedVelocity.z);
            
            ApplyGravity(context);
            
            Updated?.Invoke(context);

            CheckJumpBuffer(context);
            
            // Stops here if the jump buffer check already switched state, so no second transition
            // follows.
            if (context.CurrentState != this)
                return;
            
            if (CheckCommonGroundedTransitions(context))
                return;
            
            // Input shorter than 0.1 on the ground means idle.
            if (moveInput.sqrMagnitude < 0.01f && context.CharacterController.isGrounded)
            {
                context.TransitionTo(context.IdleState);
            }
            else if (context.RunRequested && context.InputSystem.MoveDirection.y > 0 && context.CanStartRunning)
            {
                // Running needs a run request, positive forward input and CanStartRunning
                // together; strafing or moving backward keeps the player walking.
                context.TransitionTo(context.RunningState);
            }
        }

        public override void Exit(PlayerMovementContext context)
        {
            Exited?.Invoke(context);
        }
    }
}
