/*
 * Movement while mounted on a charging wheel: the player stands still, forward input becomes
 * charge sent to the wheel's server command, and a buffered jump asks the wheel to dismount. The
 * gravity and jump-buffer hooks are empty, so the context's forwarding calls do nothing in this
 * state.
 */
using System;
using Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs;
using Game.Infrastructure.Utils;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Movement.States
{
    public class WheelMovementState : BaseMovementState<RunningStateSettings>
    {
        public WheelMovementState(RunningStateSettings settings) : base(settings)
        {
        }

        public override event Action<PlayerMovementContext> Entered;
        public override event Action<PlayerMovementContext> Exited;
        public override event Action<PlayerMovementContext> Updated;

        public override void Enter(PlayerMovementContext context)
        {
            base.Enter(context);
            // Clearing velocity on entry stops earlier momentum from carrying into the mounted
            // state.
            context.Velocity = Vector3.zero;
            Entered?.Invoke(context);
        }

        public override void Update(PlayerMovementContext context)
        {
            // Without a wheel reference the frame does nothing and the state stays active.
            if (context.CurrentWheel == null) return;

            var moveInput = context.InputSystem.MoveDirection;
            var moveInputY = moveInput.y;

            if (moveInputY > 0)
            {
                // For example, Speed 5 with full forward input at 0.02 s sends 0.1 per frame;
                // backward or no input sends nothing.
                var charge = moveInputY * context.Speed * Time.deltaTime;
                context.CurrentWheel.CmdGenerateCharge(charge);
            }

            if (context.IsJumpBuffered)
            {
                // Clearing the flag first makes sure one press sends only one dismount command.
                context.IsJumpBuffered = false;
                context.CurrentWheel.CmdDismount();
            }

            Updated?.Invoke(context);
        }

        public override void Exit(PlayerMovementContext context)
        {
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
