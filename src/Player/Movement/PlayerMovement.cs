/*
 * Drives a networked player's CharacterController through a set of movement states that all share
 * one PlayerMovementContext. Awake builds each state from its serialized settings, wraps them in
 * the context and enters idle; Start, on the local player only, hides the visuals and subscribes
 * input events that set request flags or buffer a jump. Each Update on the local, enabled player
 * runs the current state, moves the controller from the resulting velocity, then drops an expired
 * jump buffer. Server calls and target RPCs switch the player into or out of zero-gravity and
 * wheel states from outside the state loop.
 */
using Game.Infrastructure.Core.Gravity;
using Game.Infrastructure.Core.Input;
using Game.Infrastructure.Core.Items.Charging;
using Game.Infrastructure.Core.Player.Movement.States;
using Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs;
using Game.Infrastructure.Core.Player.Stamina;
using Game.Infrastructure.Injection;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Movement
{
    /// <summary>
    /// Player movement script
    /// </summary>
    public class PlayerMovement : NetworkBehaviour, IGravityAffectable
    {
        /// <summary>
        /// Gets the context.
        /// </summary>
        public PlayerMovementContext Context => _context;

        /// <summary>
        /// Gets the attach point.
        /// </summary>
        public Transform AttachPoint => _attachPoint;
        
        [Header("Objects")]
        [SerializeField] private Transform _cameraTransform;
        /// <summary>
        /// Deactivated in Start, and only on the local player's own instance.
        /// </summary>
        [SerializeField] private Transform _visuals;
        [SerializeField] private Transform _attachPoint;
        /// <summary>
        /// May be left unassigned; the SyncVar hook checks for null before toggling it.
        /// </summary>
        [SerializeField] private GameObject _grabbedVfx;

        [Header("State Settings")]
        [SerializeField] private RunningStateSettings _walkingSettings;
        /// <summary>
        /// Also handed to the wheel state in CreateStates.
        /// </summary>
        [SerializeField] private RunningStateSettings _runningStateSettings;
        [SerializeField] private RunningStateSettings _crouchStateSettings;
        [SerializeField] private IdleStateSettings _idleSettings;
        /// <summary>
        /// JumpForce, CoyoteTime and JumpBufferTime are copied into the context once in Awake, so
        /// later edits to these settings do not reach the context.
        /// </summary>
        [SerializeField] private JumpingStateSettings _jumpingSettings;
        [SerializeField] private FallingStateSettings _fallingSettings;
        [SerializeField] private ZeroGravityStateSettings _zeroGravitySettings;

        [SerializeField] private PlayerStamina _playerStamina;

        private IInputSystem _inputSystem;
        private CharacterController _characterController;
        private PlayerMovementContext _context;
        /// <summary>
        /// Written on the server through SetGrabbedVFX; Mirror runs OnGrabbedStateChanged on
        /// clients when the synced value changes.
        /// </summary>
        [SyncVar(hook = nameof(OnGrabbedStateChanged))] private bool _isGrabbedByGun;

        private IMovementState _idleState;
        private IMovementState _walkingState;
        private IMovementState _runningState;
        private IMovementState _crouchState;
        private IMovementState _jumpingState;
        private IMovementState _fallingState;
        private IMovementState _zeroGravityState;
        private IMovementState _wheelState;

        public bool IsAlive()
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // this returns false once the object is destroyed.
            return this != null && gameObject != null;
        }

        private void Awake()
        {
            _characterController = GetComponent<CharacterController>();
            _inputSystem = ServiceLocator.G.Get<IInputSystem>();

            // CreateStates must run first: the context copies the state references and enters
            // _idleState, which would still be null in the reverse order.
            CreateStates();
            InitializeContext();
        }

        /// <summary>
        /// Resets the movement.
        /// </summary>
        public void ResetMovement()
        {
            _context.Velocity = Vector3.zero;
            _context.UseFull3DMovement = false;
            _context.IsExitingToZeroGravity = false;
            _context.RunRequested = false;
            _context.CrouchRequested = false;
            _context.Jumped = false;
            _context.IsJumpBuffered = false;
            _context.LandingSpeed = 0f;
            _context.TransitionTo(_idleState);
        }

        private bool _enabled = true;

        public bool IsEnabled => _enabled;
        /// <summary>
        /// Sets the enabled state of the script.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            // Only Update reads this flag; input handlers keep setting requests and buffering
            // jumps while it is false.
            _enabled = enabled;
        }
        
        /// <summary>
        /// Sets the grabbed VFX state.
        /// </summary>
        [Server]
        public void SetGrabbedVFX(bool enable)
        {
            _isGrabbedByGun = enable;
        }

        /// <summary>
        /// Sets the forced zero gravity state.
        /// </summary>
        public void SetForcedZeroGravity(bool enable)
        {
            // Meant to be called on the server; the target RPC then runs on the client that owns
            // this player.
            TargetSetForcedZeroGravity(enable);
        }

        [TargetRpc]
        public void TargetSetWheelState(bool enable, GameObject wheelObject)
        {
            if (enable && wheelObject != null)
            {
                ChargingWheel wheel = wheelObject.GetComponent<ChargingWheel>();
                _context.CurrentWheel = wheel;
                
                // The controller is disabled while teleporting because an enabled
                // CharacterController can override a direct transform.position change.
                _characterController.enabled = false;
                transform.position = wheel.MountPoint.position;
                transform.rotation = wheel.MountPoint.rotation;
                _characterController.enabled = true;
                
                _context.TransitionTo(_context.WheelState);
            }
            else
            {
                _context.CurrentWheel = null;
                // A disable request and a null wheel object both land here and return the player
                // to idle.
                _context.TransitionTo(_idleState);
            }
        }

        [TargetRpc]
        public void TargetSetForcedZeroGravity(bool enable)
        {
            if (enable)
            {
                // Enables and disables are counted so overlapping sources stack; for example two
                // enables and one disable leave a count of 1.
                _context.ForcedZeroGravityModifiers++;
            }
            else
            {
                // The clamp stops an unmatched disable from driving the count negative: 0 minus 1
                // stays 0.
                _context.ForcedZeroGravityModifiers = Mathf.Max(0, _context.ForcedZeroGravityModifiers - 1);
            }

            if (_context.IsForcedZeroGravity)
            {
                if (_context.CurrentState != _zeroGravityState)
                {
                    // Set before the transition so FallingState.Exit skips its velocity scaling
                    // and its reset of y to -1.
                    _context.IsExitingToZeroGravity = true;
                    // The upward velocity is written after the transition, so it replaces whatever
                    // y the exited state left behind.
                    _context.TransitionTo(_zeroGravityState);
                    // Thrust up slightly
                    _context.Velocity = new Vector3(_context.Velocity.x, 2f, _context.Velocity.z);
                }
            }
            else
            {
                if (_context.CurrentState == _zeroGravityState)
                {
                    // Leaving forced zero gravity only switches states when zero gravity is
                    // active; any other state carries on.
                    _context.TransitionTo(_fallingState);
                }
            }
        }

        private void OnGrabbedStateChanged(bool oldVal, bool newVal)
        {
            if (_grabbedVfx != null)
            {
                _grabbedVfx.SetActive(newVal);
            }
        }

        private void CreateStates()
        {
            _idleState = new IdleState(_idleSettings);
            _walkingState = new WalkingState(_walkingSettings);
            _runningState = new RunningState(_runningStateSettings);
            _crouchState = new CrouchState(_crouchStateSettings);
            _jumpingState = new JumpingState(_jumpingSettings);
            _fallingState = new FallingState(_fallingSettings);
            _zeroGravityState = new ZeroGravityState(_zeroGravitySettings);
            // Wheel movement reuses the running settings rather than having its own.
            _wheelState = new WheelMovementState(_runningStateSettings);
        }

        private void InitializeContext()
        {
            // States reach each other through these context properties, not through this class's
            // fields. OriginalHeight and OriginalCenter are read from the controller here, and
            // CrouchState restores them on exit.
            _context = new PlayerMovementContext
            {
                CharacterController = _characterController,
                CameraTransform = _cameraTransform,
                InputSystem = _inputSystem,
                Stamina = _playerStamina,
                OriginalHeight = _characterController.height,
                OriginalCenter = _characterController.center,
                IdleState = _idleState,
                WalkingState = _walkingState,
                RunningState = _runningState,
                CrouchState = _crouchState,
                JumpingState = _jumpingState,
                FallingState = _fallingState,
                ZeroGravityState = _zeroGravityState,
                WheelState = _wheelState,
                JumpForce = _jumpingSettings.JumpForce,
                CoyoteTime = _jumpingSettings.CoyoteTime,
                JumpBufferTime = _jumpingSettings.JumpBufferTime,
                LastGroundedTime = 0f,
                LastJumpPerformedTime = 0f,
                Jumped = false,
                Velocity = Vector3.zero,
                CurrentForward = Vector3.forward,
                IsJumpBuffered = false,
                CrouchRequested = false
            };

            // Entering idle leaves CurrentState non-null and loads the idle settings into the
            // context's speed, acceleration and gravity values.
            _context.TransitionTo(_idleState);
        }

        private void Start()
        {
            // Remote copies never subscribe to input, and Update also ignores them.
            if (!isLocalPlayer)
                return;
            _visuals.gameObject.SetActive(false);
            _inputSystem.PlayerJumpPerformed += HandleJump;
            _inputSystem.PlayerRunStarted += OnRunningStart;
            _inputSystem.PlayerRunFinished += OnRunningFinished;
            _inputSystem.PlayerCrouchStarted += OnCrouchStarted;
            _inputSystem.PlayerCrouchFinished += OnCrouchFinished;
        }

        /// <summary>
        /// Sets the zero gravity state.
        /// </summary>
        public void SetZeroGravityState(bool enable)
        {
            // While zero gravity is forced, this call can neither enter nor leave it; only the
            // forced counter controls it.
            if (_context.IsForcedZeroGravity) return;
            
            if (enable)
            {
                if (_context.CurrentState == _zeroGravityState)
                    return;

                _context.IsExitingToZeroGravity = true;
                _context.TransitionTo(_zeroGravityState);
            }
            else
            {
                if (_context.CurrentState != _zeroGravityState)
                    return;
                _context.TransitionTo(_fallingState);
            }
        }

        private void HandleJump()
        {
            // Buffering before checking means a press made in the air is not lost: states whose
            // Update calls CheckJumpBuffer keep retrying it until JumpBufferTime runs out.
            _context.BufferJump();
            _context.CheckJumpBuffer();
        }

        private void OnRunningStart()
        {
            _context.RunRequested = true;
        }

        private void OnRunningFinished()
        {
            _context.RunRequested = false;
        }

        private void OnCrouchStarted()
        {
            _context.CrouchRequested = true;
        }

        private void OnCrouchFinished()
        {
            _context.CrouchRequested = false;
        }

        private void Update()
        {
            if (!isLocalPlayer || !_enabled) return;
            
            // The state may transition during its own Update; ApplyMovement then uses whatever
            // velocity that left behind.
            _context.CurrentState?.Update(_context);

            ApplyMovement();

            // Expiry is also checked here because some states, JumpingState among them, never call
            // CheckJumpBuffer.
            if (_context.IsJumpBuffered && Time.time - _context.JumpBufferStartTime > _context.JumpBufferTime)
            {
                _context.IsJumpBuffered = false;
            }
        }

        private void ApplyMovement()
        {
            _context.ApplyGravity();

            if (_context.UseFull3DMovement)
            {
                // In full 3D mode the velocity is used in world space, with no camera remapping
                // and no facing rotation.
                _characterController.Move(_context.Velocity * Time.deltaTime);
                return;
            }

            // The velocity's x and z are treated as camera-relative right and forward amounts.
            var move = GetDesiredMovementDirection(_context.Velocity);
            var desiredMoveDir = move.normalized;

            if (desiredMoveDir != Vector3.zero)
            {
                // The turn rate is RotationSpeed divided by the ratio of current to configured
                // speed, in radians per second. For example, RotationSpeed 10, Speed 5 and |v| 2.5
                // give 10 / 0.5 = 20 rad/s. This branch only runs when x or z is nonzero, so the
                // divisor is never zero.
                _context.CurrentForward = Vector3.RotateTowards(_context.CurrentForward, desiredMoveDir, _context.RotationSpeed / (_context.Velocity.magnitude / _context.Speed) * Time.deltaTime, 0.0f);
            }

            var horizontalVelocity = _context.Velocity;
            
            horizontalVelocity.y = 0;

            // Motion follows the current facing, not the desired direction, so the player curves
            // while turning; its length equals the horizontal speed.
            var motion = _context.CurrentForward * horizontalVelocity.magnitude;

            motion.y = _context.Velocity.y;

            motion *= Time.deltaTime;

            _characterController.Move(motion);
        }

        private Vector3 GetDesiredMovementDirection(Vector3 direction)
        {
            Vector3 cameraForward = _cameraTransform.forward;
            Vector3 cameraRight = _cameraTransform.right;

            // If the camera looks straight up or down, the flattened forward becomes zero and
            // Normalize leaves it zero, so z input then adds nothing.
            cameraForward.y = 0f;
            cameraRight.y = 0f;

            cameraForward.Normalize();
            cameraRight.Normalize();

            // Example: with the camera facing +x, forward is (1,0,0) and right is (0,0,-1), so
            // direction (1,0,1) maps to (1,0,-1).
            return cameraForward * direction.z + cameraRight * direction.x;
        }

        private void OnDestroy()
        {
            // Mirrors the subscription in Start, which only happened on the local player.
            if (!isLocalPlayer || _inputSystem == null)
                return;
            _inputSystem.PlayerJumpPerformed -= HandleJump;
            _inputSystem.PlayerRunStarted -= OnRunningStart;
            _inputSystem.PlayerRunFinished -= OnRunningFinished;
            _inputSystem.PlayerCrouchStarted -= OnCrouchStarted;
            _inputSystem.PlayerCrouchFinished -= OnCrouchFinished;
        }
    }
}
