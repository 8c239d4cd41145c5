/*
 * Turns the local player's hands toward the camera's view, tilted by the scaled camera YOffset. A
 * damped angular spring makes them lag and settle instead of snapping. The object is hidden for
 * non-local players and while the player is spectating.
 */
using Game.Infrastructure.Core.Player.Camera;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Client
{
    public class PlayerClientHands : NetworkBehaviour
    {
        [SerializeField]
        private SteamPlayer _player;

        [SerializeField]
        private Transform _cameraTransform;

        [SerializeField]
        private PlayerCamera _playerCamera;

        [SerializeField]
        private float _offsetMultiplier;

        [SerializeField]
        private float _stiffness = 200f;

        [SerializeField]
        private float _damping = 15f;

        private Vector3 _angularVelocity = Vector3.zero;

        private void Start()
        {
            if (!isLocalPlayer)
                gameObject.SetActive(false);
        }

        public override void OnStartLocalPlayer()
        {
            _player.SpectatingChanged += OnSpectatingChanged;
        }

        public override void OnStopLocalPlayer()
        {
            _player.SpectatingChanged -= OnSpectatingChanged;
        }

        private void OnSpectatingChanged(bool spectating)
        {
            gameObject.SetActive(!spectating);
        }

        private void Update()
        {
            if (!isLocalPlayer) return;

            var lookRotation = Quaternion.LookRotation(_cameraTransform.forward);

            var pitchOffset = Quaternion.AngleAxis(_playerCamera.YOffset * _offsetMultiplier, Vector3.right);
            var targetRotation = lookRotation * pitchOffset;

            var currentRotation = transform.rotation;

            // Rotation still needed to get from the current orientation to the target.
            var deltaRotation = targetRotation * Quaternion.Inverse(currentRotation);

            deltaRotation.ToAngleAxis(out var angle, out var axis);

            // Tiny angles, and the undefined axis of an identity rotation, skip the spring and
            // snap to the target.
            if (angle > 0.001f && !float.IsNaN(axis.x))
            {
                // ToAngleAxis gives 0..360 degrees; DeltaAngle maps e.g. 350 to -10 so the spring
                // turns the short way, then the value is converted to radians.
                angle = Mathf.DeltaAngle(0, angle) * Mathf.Deg2Rad;

                Vector3 springForce = axis * (angle * _stiffness);

                Vector3 dampingForce = _angularVelocity * _damping;

                Vector3 acceleration = springForce - dampingForce;
                // Velocity is updated before it is applied, so stiffness pulls toward the target
                // and damping bleeds speed; e.g. 10 degrees (0.175 rad) with stiffness 200 gives
                // 34.9 rad/s² along the axis.
                _angularVelocity += acceleration * Time.deltaTime;

                Quaternion rotationChange = Quaternion.AngleAxis(_angularVelocity.magnitude * Mathf.Rad2Deg * Time.deltaTime, _angularVelocity.normalized);

                transform.rotation = rotationChange * currentRotation;
            }
            else
            {
                transform.rotation = targetRotation;
                _angularVelocity = Vector3.zero;
            }
        }
    }
}
