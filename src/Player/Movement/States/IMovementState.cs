/*
 * State contract for player movement. Enter, Update and Exit each take the shared
 * PlayerMovementContext and have matching events. Gravity and jump-buffer checks are separate
 * hooks.
 */
using System;

namespace Game.Infrastructure.Core.Player.Movement.States
{
    public interface IMovementState
    {
        event Action<PlayerMovementContext> Entered;
        event Action<PlayerMovementContext> Exited;
        event Action<PlayerMovementContext> Updated;
        void Enter(PlayerMovementContext context);
        void Update(PlayerMovementContext context);
        void Exit(PlayerMovementContext context);
        void ApplyGravity(PlayerMovementContext context);
        void CheckJumpBuffer(PlayerMovementContext context);
    }
}
