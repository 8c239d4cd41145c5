/*
 * Drives the local player's first-person Cinemachine camera: head bob from horizontal velocity, a
 * pitch tilt played from curves on movement-state changes, and look settings. The camera starts
 * inactive and is switched on in OnStartAuthority. That method also records the camera's resting
 * position and subscribes to the movement states' Entered and Exited events, which OnStopAuthority
 * removes again. The state handlers only set fields such as the bob multiplier, current curve,
 * angle, duration and idle flag. Update, for the local player while enabled, turns those fields
 * into camera position and rotation each frame.
 */
using System;
using Cysharp.Threading.Tasks;
using Game.Infrastructure.Core.Input;
using Game.Infrastructure.Core.Player.Movement;
using Game.Infrastructure.Core.Player.Movement.States;
using Game.Infrastructure.Core.Player.SpectatorMode;
using Game.Infrastructure.Core.Ship;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Utils;
using Mirror;
using Unity.Cinemachine;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Camera
{
    public class PlayerCamera : NetworkBehaviour
    {
        [SerializeField] private Transform _cameraHolderTransform;
        
        [SerializeField] private CinemachineCamera _cameraTransform;
        [SerializeField] private CinemachinePanTilt _cinemachinePanTilt;
        [SerializeField] private CinemachineInputAxisController _inputAxisController;
        
        /// <summary>
        /// Converts the sensitivity setting into Cinemachine input gain. The two times below are
        /// base acceleration and deceleration times, scaled by SetMouseAcceleration.
        /// </summary>
        [SerializeField] private float _sensitivityMultiplier = 0.01f;
        [SerializeField] private float _accelTime = 0.12f;
        [SerializeField] private float _decelTime = 0.08f;
        [SerializeField] private float _animationRotationSpeed = 30f;
        
        [Header("Jump")]
        [SerializeField] private float _jumpAngle;
        [SerializeField] private float _jumpDuration;
        [Header("Falling")]
        [SerializeField] private float _fallAngle;
        [SerializeField] private float _fallDuration;
        [Header("Landing")]
        [SerializeField] private float _landingAngle;
        [SerializeField] private float _landingDuration;
        [Header("Idle")]
        [SerializeField] private float _idleAngle;
        [SerializeField] private float _idleDuration;
        [Header("Curves")]
        [SerializeField] private AnimationCurve _jumpCurve;
        [SerializeField] private AnimationCurve _fallCurve;
        [SerializeField] private AnimationCurve _landingCurve;
        [SerializeField] private AnimationCurve _idleCurve;

        [Header("Head Bob")] 
        [SerializeField] private float _bobFrequency = 10f;
        [SerializeField] private float _bobVerticalAmplitude = 0.03f;
        [SerializeField] private float _bobHorizontalAmplitude = 0.03f;
        [SerializeField] private float _bobSmoothness = 15f;
        [SerializeField] private float _bobNoise = 1f;
        /// <summary>
        /// Horizontal speed at which the bob reaches full amplitude; faster movement is capped to
        /// it.
        /// </summary>
        [SerializeField] private float _bobSpeedThreshold = 4f;
        [SerializeField] private float _landingSpeedThreshold = -2f;
        
        private IInputSystem _inputSystem;
        private PlayerMovement _playerMovement;
        private Vector3 _initialCameraPosition;

        private float _bobTimer;
        private float _currentBobIntensity;
        /// <summary>
        /// Target bob intensity: 1 while walking or running and 0 otherwise. _currentBobIntensity
        /// eases toward it, so the bob fades instead of snapping.
        /// </summary>
        private int _bobMultiplier;
        
        /// <summary>
        /// Pitch angle in degrees last computed by AnimateCurve, readable by other code.
        /// </summary>
        public float YOffset { get; private set; }
        /// <summary>
        /// State of the curve tilt: the active curve, its elapsed time, peak angle and length, plus
        /// an idle overlay with its own timer. _enabled gates Update and follows SetCameraActive.
        /// </summary>
        private AnimationCurve _currentCurve;
        private float _animationTime;
        private float _currentAngle;
        private float _currentDuration;
        private bool _isNeedIdle;
        private float _idleAnimationTimer;
        private bool _enabled = true;

        private void Awake()
        {
            _inputSystem = ServiceLocator.G.Get<IInputSystem>();
            _playerMovement = GetComponent<PlayerMovement>();
            // Kept off here, so the camera only becomes active on the object this client gets
            // authority over.
            _cameraTransform.gameObject.SetActive(false);
        }
        
        private void Start()
        {
            // Only the local player listens for UI and gameplay switches; OnDestroy uses the same
            // check to unsubscribe.
            if (!isLocalPlayer) return;
            _inputSystem.SwitchedToUI += Disable;
            _inputSystem.SwitchedToGameplay += Enable;
        }

        public void SetLookInputEnabled(bool isEnabled)
        {
            if (_inputAxisController != null)
            {
                _inputAxisController.enabled = isEnabled;
            }
        }

        public void SetCameraActive(bool active)
        {
            // Activation is refused while a spectator component on this object is active, which
            // leaves the camera off. Deactivation always goes through.
            if (active && TryGetComponent(out PlayerSpectator playerSpectator) && playerSpectator.IsActive)
            {
                return;
            }

            _enabled = active;
            _cameraTransform.gameObject.SetActive(active);
            if (_inputAxisController != null)
            {
                _inputAxisController.enabled = active;
            }
        }

        public override void OnStartAuthority()
        {
            this.Log("Started");
            SetCameraActive(true);
            // Resting local position. AnimateBob rebuilds the camera position from it every frame,
            // so offsets never accumulate.
            _initialCameraPosition = _cameraTransform.transform.localPosition;
            
            _playerMovement.Context.WalkingState.Entered += StartBob;
            _playerMovement.Context.RunningState.Entered += StartBob;
            
            _playerMovement.Context.WalkingState.Exited += StopBob;
            _playerMovement.Context.RunningState.Exited += StopBob;
            
            _playerMovement.Context.JumpingState.Entered += StartJumpAnimation;
            _playerMovement.Context.FallingState.Entered += StartFallAnimation;
            // Leaving the falling state counts as a landing.
            _playerMovement.Context.FallingState.Exited += StartLandingAnimation;
            
            _playerMovement.Context.IdleState.Entered += StartIdleAnimation;
            _playerMovement.Context.IdleState.Exited += StopIdleAnimation;

            _playerMovement.Context.ZeroGravityState.Entered += StopAnimations;
        }

        public void ResetCamera()
        {
            var playerPosition = _playerMovement.transform.position;
            // Moves the camera to the player's world position with identity rotation.
            _cameraTransform.ForceCameraPosition(playerPosition, UnityEngine.Quaternion.identity);
        }

        private void AnimateCurve()
        {
            // Without a curve the base factor is 0.01, which is then multiplied by the current
            // angle. After StopAnimations or a soft landing the angle is 0, so only the idle
            // overlay remains.
            var angle = 0.01f;
            if (_currentCurve != null)
            {
                // The curve takes normalized time. For a 0.5 s jump at 0.25 s elapsed it samples
                // 0.5; a curve value of 0.8 with a jump angle of 5 gives a 4-degree pitch.
                angle = _currentCurve.Evaluate(_animationTime / _currentDuration);
            }

            angle *= _currentAngle;
            if (_isNeedIdle)
            {
                angle += _idleCurve.Evaluate(_idleAnimationTimer / _idleDuration) * _idleAngle;
            }

            YOffset = angle;
            // Eases toward the target pitch about the camera's right axis instead of snapping. At
            // 60 fps and speed 30, each frame covers half the remaining difference.
            _cameraHolderTransform.localRotation = Quaternion.Slerp(_cameraHolderTransform.localRotation, Quaternion.AngleAxis(angle, _cameraTransform.transform.right), Time.deltaTime * _animationRotationSpeed);
            // Both timers advance every frame whether or not their animation is active; each Start
            // method resets its own timer.
            _animationTime += Time.deltaTime;
            _idleAnimationTimer += Time.deltaTime;
        }

        private void Update()
        {
            if (!isLocalPlayer || !_enabled)
            {
                return;
            }
            // Bob moves the camera and the tilt rotates its holder, so the two do not overwrite
            // each other.
            AnimateBob();
            AnimateCurve();
        }

        private void StopAnimations(PlayerMovementContext context)
        {
            // Entering zero gravity clears both the curve tilt and the idle overlay, so
            // AnimateCurve eases back to level.
            StopIdleAnimation(context);
            _currentCurve = null;
            _currentAngle = 0f;
            _currentDuration = 0f;
        }

        private void StartIdleAnimation(PlayerMovementContext _)
        {
            _isNeedIdle = true;
            _idleAnimationTimer = 0f;
        }

        private void StopIdleAnimation(PlayerMovementContext _)
        {
            _isNeedIdle = false;
        }

        private void StartJumpAnimation(PlayerMovementContext _)
        {
            _animationTime = 0f;
            _currentAngle = _jumpAngle;
            _currentCurve = _jumpCurve;
            _currentDuration = _jumpDuration;
        }

        private void StartFallAnimation(PlayerMovementContext _)
        {
            _animationTime = 0f;
            _currentAngle = _fallAngle;
            _currentCurve = _fallCurve;
            _currentDuration = _fallDuration;
        }

        private void StartLandingAnimation(PlayerMovementContext context)
        {
            // Skips the landing tilt when the fall ends by switching to zero gravity.
            if (context.IsExitingToZeroGravity) return;
            
            _animationTime = 0f;
            _currentAngle = _landingAngle;
            _currentCurve = _landingCurve;
            _currentDuration = _landingDuration;

            // Landings slower than the threshold get no tilt; the threshold counts by its size, so
            // the default of -2 works as 2.
            if (Mathf.Abs(context.LandingSpeed) < Mathf.Abs(_landingSpeedThreshold))
            {
                _currentCurve = null;
                _currentAngle = 0f;
                _currentDuration = 0f;
            }
        }

        private void StartBob(PlayerMovementContext _)
        {
            _bobMultiplier = 1;
        }

        private void StopBob(PlayerMovementContext _)
        {
            _bobMultiplier = 0;
        }

        private void AnimateBob()
        {
            var velocity = _playerMovement.Context.Velocity;
            // Only horizontal motion drives the bob, so jumping or falling speed adds none.
            velocity.y = 0;

            var speed = velocity.magnitude;
            // Speed 2 with the threshold of 4 gives half amplitude below; any speed above 4 counts
            // as 4.
            speed = Mathf.Min(speed, _bobSpeedThreshold);
            
            // The phase advances with speed, so steps come faster at higher speed. At the capped 4
            // and a frequency of 10, it gains 40 radians per second.
            _bobTimer += Time.deltaTime * speed * _bobFrequency;

            // The absolute sine gives an upward bump on every half cycle, while the cosine sways
            // side to side once per full cycle. Perlin noise sampled on the same phase adds
            // irregularity to both.
            var bobOffsetUp = Mathf.Abs(Mathf.Sin(_bobTimer)) * _bobVerticalAmplitude * (speed / _bobSpeedThreshold) + Mathf.PerlinNoise1D(_bobTimer) * _bobNoise;
            var bobOffsetRight = Mathf.Cos(_bobTimer) * _bobHorizontalAmplitude * (speed / _bobSpeedThreshold) + Mathf.PerlinNoise1D(_bobTimer) * _bobNoise;
            
            // Eases intensity toward 1 or 0 at 15 per second, so the bob fades in and out when
            // walking or running starts or stops.
            _currentBobIntensity = Mathf.Lerp(_currentBobIntensity, _bobMultiplier, _bobSmoothness * Time.deltaTime);

            var targetPosition = _initialCameraPosition;
            targetPosition += _cameraTransform.transform.up * (bobOffsetUp * _currentBobIntensity) +
                              _cameraTransform.transform.right * (bobOffsetRight * _currentBobIntensity);

            _cameraTransform.transform.localPosition = targetPosition;
        }

        public void SetSensitivity(float sensitivity)
        {
            foreach (var controller in _inputAxisController.Controllers)
            {
                // Controllers are matched by name. Any name containing Pan sets the horizontal
                // gain, and any containing Tilt sets the vertical gain with the opposite sign;
                // sensitivity 5 gives 0.05 and -0.05.
                if (controller.Name.Contains("Pan"))
                {
                    controller.Input.Gain = sensitivity * _sensitivityMultiplier;
                }

                if (controller.Name.Contains("Tilt"))
                {
                    controller.Input.Gain = -sensitivity * _sensitivityMultiplier;
                }
            }
        }

        public void SetMouseAcceleration(float percentage)
        {
            // Values outside 0 to 2 are ignored and change nothing. 1.5 gives an acceleration time
            // of 0.18 s and a deceleration time of 0.12 s, and 0 sets both times to zero.
            if (percentage is < 0f or > 2f)
            {
                return;
            }
            
            foreach (var controller in _inputAxisController.Controllers)
            {
                if (controller.Name.Contains("Pan"))
                {
                    controller.Driver.AccelTime = _accelTime * percentage;
                    controller.Driver.DecelTime = _decelTime * percentage;
                }
                
                if (controller.Name.Contains("Tilt"))
                {
                    controller.Driver.AccelTime = _accelTime * percentage;
                    controller.Driver.DecelTime = _decelTime * percentage;
                }
            }
        }

        public void SetFOV(float fov)
        {
            _cameraTransform.Lens.FieldOfView = fov;
        }

        private void Disable()
        {
            // Called when the input system switches to UI, so moving the mouse over menus does not
            // turn the camera.
            _inputAxisController.enabled = false;
        }
        
        private void Enable()
        {
            _inputAxisController.enabled = true;
        }
        
        public override void OnStopAuthority()
        {
            this.Log("Stopped");
            
            // Removes exactly the handlers added in OnStartAuthority.
            _playerMovement.Context.WalkingState.Entered -= StartBob;
            _playerMovement.Context.RunningState.Entered -= StartBob;
            
            _playerMovement.Context.WalkingState.Exited -= StopBob;
            _playerMovement.Context.RunningState.Exited -= StopBob;
            
            _playerMovement.Context.JumpingState.Entered -= StartJumpAnimation;
            _playerMovement.Context.FallingState.Entered -= StartFallAnimation;
            _playerMovement.Context.FallingState.Exited -= StartLandingAnimation;
            
            _playerMovement.Context.IdleState.Entered -= StartIdleAnimation;
            _playerMovement.Context.IdleState.Exited -= StopIdleAnimation;
            
            _playerMovement.Context.ZeroGravityState.Entered -= StopAnimations;
        }

        private void OnDestroy()
        {
            if (!isLocalPlayer) return;
            _inputSystem.SwitchedToUI -= Disable;
            _inputSystem.SwitchedToGameplay -= Enable;
        }
    }
}
