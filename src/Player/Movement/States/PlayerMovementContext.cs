/*
 * Shared mutable state for the player movement state machine. It holds components, one instance
 * per movement state, tuning values, velocity and jump timing. The active state reads and writes
 * these properties each frame and switches state through TransitionTo. ApplyGravity and
 * CheckJumpBuffer forward the call to the current state, so a state can opt out by overriding them
 * with empty bodies, as the wheel and zero-gravity states do. The stamina checks return false when
 * no stamina component is assigned.
 */
using System;
using Game.Infrastructure.Core.Input;
using Game.Infrastructure.Core.Items.Charging;
using Game.Infrastructure.Core.Player.Stamina;
using Game.Infrastructure.Utils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Infrastructure.Core.Player.Movement.States
{
    public class PlayerMovementContext
    {
        public CharacterController CharacterController { get; set; }
        public Transform CameraTransform { get; set; }
        public IInputSystem InputSystem { get; set; }
        public float OriginalHeight { get; set; }
        public Vector3 OriginalCenter { get; set; }
        
        public IMovementState IdleState { get; set; }
        public IMovementState WalkingState { get; set; }
        public IMovementState RunningState { get; set; }
        public IMovementState JumpingState { get; set; }
        public IMovementState CrouchState { get; set; }
        public IMovementState FallingState { get; set; }
        public IMovementState ZeroGravityState { get; set; }
        public IMovementState WheelState { get; set; }

        public Vector3 Velocity { get; set; }
        public Vector3 CurrentForward { get; set; }
        
        public bool UseFull3DMovement { get; set; }
        public bool IsExitingToZeroGravity { get; set; }
        
        public bool RunRequested { get; set; }
        public bool CrouchRequested { get; set; }

        public float Speed { get; set; }
        public float Acceleration { get; set; }
        public float RotationSpeed { get; set; }
        public float JumpRotationSpeed { get; set; }
        public float LandingSpeed { get; set; }
        public float Gravity { get; set; }
        public float MaxFallSpeed { get; set; }
        
        public float LastGroundedTime { get; set; }
        public float LastJumpPerformedTime { get; set; }
        public bool Jumped { get; set; }
        public float JumpForce { get; set; }
        public float CoyoteTime { get; set; }
        public float JumpBufferTime { get; set; }
        public bool IsJumpBuffered { get; set; }
        public float JumpBufferStartTime { get; set; }
        
        public ChargingWheel CurrentWheel { get; set; }

        public IMovementState CurrentState { get; set; }

        public PlayerStamina Stamina { get; set; }
        /// <summary>
        /// False when Stamina is null or its current value is zero or below.
        /// </summary>
        public bool HasStamina => Stamina != null && Stamina.CurrentStamina.CurrentValue > 0;
        /// <summary>
        /// RunningState keeps running while HasStamina holds, whereas WalkingState needs this
        /// separate check before it may start a run.
        /// </summary>
        public bool CanStartRunning => Stamina != null && Stamina.CanStartRunning;

        /// <summary>
        /// A counter rather than a flag, so overlapping sources can each add and remove one; with
        /// two sources active and one removed, the count is 1 and zero gravity stays forced.
        /// </summary>
        public int ForcedZeroGravityModifiers { get; set; }
        public bool IsForcedZeroGravity => ForcedZeroGravityModifiers > 0;

        public void TransitionTo(IMovementState newState)
        {
            // The old state exits before the switch, so it still sees itself as CurrentState; the
            // null check lets the first transition run with no previous state.
            CurrentState?.Exit(this);
            CurrentState = newState;
            CurrentState?.Enter(this);
            
            this.Log($"Entering {newState.GetType().Name}");
        }
        
        public void ApplyGravity()
        {
            CurrentState?.ApplyGravity(this);
        }
        
        public void BufferJump()
        {
            // Marks a pending jump and stamps the press time; the current state's CheckJumpBuffer
            // decides what to do with it, while the wheel state reads the flag directly to
            // dismount.
            IsJumpBuffered = true;
            JumpBufferStartTime = Time.time;
            LastJumpPerformedTime = Time.time;
        }
        
        public void CheckJumpBuffer()
        {
            CurrentState?.CheckJumpBuffer(this);
        }
    }
}
