/*
 * Drives the player's Animator from the movement state machine, only on the local player. Each
 * frame it writes continuous parameters chosen by the current state: wheel, zero gravity, or the
 * default grounded or airborne case. State enter and exit events from the movement context toggle
 * crouch and zero-gravity flags and fire the jump trigger, which goes through NetworkAnimator
 * while the other parameters are set on the Animator directly.
 */
using Game.Infrastructure.Core.Player.Interactions;
using Game.Infrastructure.Core.Player.Movement;
using Game.Infrastructure.Core.Player.Movement.States;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Animations
{
    [RequireComponent(typeof(NetworkAnimator))]
    [RequireComponent(typeof(PlayerMovement))]
    public class PlayerAnimator : NetworkBehaviour
    {
        [SerializeField] private PlayerMovement _playerMovement;
        [SerializeField] private PlayerInteractions _playerInteractions;
        [SerializeField] private Animator _animator;
        [SerializeField] private NetworkAnimator _networkAnimator;

        /// <summary>
        /// Parameter names are hashed once per instance so per-frame calls avoid string lookups.
        /// </summary>
        private readonly int _speedHash = Animator.StringToHash("Speed");
        private readonly int _verticalSpeedHash = Animator.StringToHash("VerticalSpeed");
        private readonly int _isGroundedHash = Animator.StringToHash("IsGrounded");
        private readonly int _isCrouchingHash = Animator.StringToHash("IsCrouching");
        private readonly int _isZeroGravityHash = Animator.StringToHash("IsZeroGravity");
        private readonly int _jumpHash = Animator.StringToHash("Jump");
        private readonly int _zeroGXHash = Animator.StringToHash("ZeroGX");
        private readonly int _zeroGZHash = Animator.StringToHash("ZeroGZ");
        private readonly int _moveXHash = Animator.StringToHash("MoveX");
        private readonly int _moveZHash = Animator.StringToHash("MoveZ");
        private PlayerMovementContext _context;
        
        private float _lastZeroGX;
        /// <summary>
        /// Starts facing forward so zero-gravity animation has a direction before any motion is
        /// recorded.
        /// </summary>
        private float _lastZeroGZ = 1f;

        private void Start()
        {
            if (!isLocalPlayer)
            {
                return;
            }

            _context = _playerMovement.Context;

            _context.JumpingState.Entered += OnJumpEntered;
            // Entering idle also clears the zero-gravity flag.
            _context.IdleState.Entered += OnZeroGravityExited;
            _context.CrouchState.Entered += OnCrouchEntered;
            _context.CrouchState.Exited += OnCrouchExited;
            _context.ZeroGravityState.Entered += OnZeroGravityEntered;
            _context.ZeroGravityState.Exited += OnZeroGravityExited;
        }

        /// <summary>
        /// Update reads _context without a null check, relying on Start having run first for the
        /// local player.
        /// </summary>
        private void Update()
        {
            if (!isLocalPlayer)
            {
                return;
            }

            UpdateContinuousParameters();
        }

        private void UpdateContinuousParameters()
        {
            if (_context.CurrentState == _context.WheelState)
            {
                // Only forward input counts: backward input clamps to zero, so full forward at
                // Speed 4 gives 4 and reverse gives 0.
                float speedValue = Mathf.Clamp01(_context.InputSystem.MoveDirection.y) * _context.Speed;
                
                _animator.SetFloat(_speedHash, speedValue);
                // MoveZ is damped over 0.1 s while Speed is set instantly; MoveX is zeroed and
                // IsGrounded forced true for the whole wheel state.
                _animator.SetFloat(_moveZHash, speedValue, 0.1f, Time.deltaTime);
                _animator.SetFloat(_moveXHash, 0);
                _animator.SetBool(_isGroundedHash, true);
                
                return;
            }
            
            if (_context.CurrentState == _context.ZeroGravityState)
            {
                // Velocity is taken relative to the camera, so direction follows the view rather
                // than the body.
                Vector3 localVelocity = _context.CameraTransform.InverseTransformDirection(_context.Velocity);
                
                float localX = localVelocity.x;
                float localZ = localVelocity.z;

                // Below 0.1 on both axes the last direction is kept, so slow drifting doesn't snap
                // the blend; a local velocity of (3, 0, 4) stores (0.6, 0.8).
                if (Mathf.Abs(localX) > 0.1f || Mathf.Abs(localZ) > 0.1f)
                {
                    Vector2 localDirection = new Vector2(localX, localZ).normalized;
                    _lastZeroGX = localDirection.x;
                    _lastZeroGZ = localDirection.y;
                }

                // 0.3 s damping smooths turns between stored directions.
                float dampTime = 0.3f;
                _animator.SetFloat(_zeroGXHash, _lastZeroGX, dampTime, Time.deltaTime);
                _animator.SetFloat(_zeroGZHash, _lastZeroGZ, dampTime, Time.deltaTime);
                
                return;
            }
            
            // Grounded players report zero vertical speed, so any vertical velocity while grounded
            // is hidden from the animator.
            float verticalSpeed = _context.CharacterController.isGrounded ? 0 : _context.Velocity.y;
            
            _animator.SetFloat(_verticalSpeedHash, verticalSpeed);
            _animator.SetBool(_isGroundedHash, _context.CharacterController.isGrounded);

            Vector3 horizontalVelocity = new Vector3(_context.Velocity.x, 0, _context.Velocity.z);
            _animator.SetFloat(_speedHash, horizontalVelocity.magnitude);
            
            // Movement is expressed in the player's own space so MoveX is sideways and MoveZ is
            // forward.
            Vector3 localVelGround = transform.InverseTransformDirection(horizontalVelocity);
            _animator.SetFloat(_moveXHash, localVelGround.x, 0.1f, Time.deltaTime);
            _animator.SetFloat(_moveZHash, localVelGround.z, 0.1f, Time.deltaTime);
        }

        private void OnJumpEntered(PlayerMovementContext ctx)
        {
            // Uses the NetworkAnimator so the one-shot trigger reaches other clients.
            _networkAnimator.SetTrigger(_jumpHash);
        }
        
        private void OnCrouchEntered(PlayerMovementContext ctx)
        {
            _animator.SetBool(_isCrouchingHash, true);
        }
        
        private void OnCrouchExited(PlayerMovementContext ctx)
        {
            _animator.SetBool(_isCrouchingHash, false);
        }

        private void OnZeroGravityEntered(PlayerMovementContext ctx)
        {
            _animator.SetBool(_isZeroGravityHash, true);
        }
        
        private void OnZeroGravityExited(PlayerMovementContext ctx)
        {
            _animator.SetBool(_isZeroGravityHash, false);
        }

        private void OnDestroy()
        {
            // Non-local copies never subscribed and have no context, so there is nothing to
            // remove.
            if (!isLocalPlayer || _context == null)
            {
                return;
            }
            
            _context.IdleState.Entered -= OnZeroGravityExited;
            _context.JumpingState.Entered -= OnJumpEntered;
            _context.CrouchState.Entered -= OnCrouchEntered;
            _context.CrouchState.Exited -= OnCrouchExited;
            _context.ZeroGravityState.Entered -= OnZeroGravityEntered;
            _context.ZeroGravityState.Exited -= OnZeroGravityExited;
        }
    }
}
