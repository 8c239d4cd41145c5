/*
 * Drives head and body rotation from a look direction with damped springs and shares that
 * direction over the network. The local player reads the camera forward and move input, applies
 * them and sends changes through a command. Other clients feed the replicated SyncVars into the
 * same ApplyRotation. The head follows pitch and yaw, the body turns on yaw only, and the head is
 * then clamped relative to the body.
 */
using Game.Infrastructure.Core.Input;
using Game.Infrastructure.Injection;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Client
{
    public class PlayerLookController : NetworkBehaviour
    {
        [Header("Transforms")]
        [SerializeField] private Transform _cameraTransform;
        [SerializeField] private Transform _head;
        [SerializeField] private Transform _body;

        [Header("Settings")]
        [Range(0, 180)]
        [SerializeField] private float _maxHeadAngle = 70f;

        [Header("Head Spring")]
        [SerializeField] private float _headStiffness = 150f;
        [SerializeField] private float _headDamping = 10f;

        [Header("Body Spring")]
        [SerializeField] private float _bodyStiffness = 250f;
        [SerializeField] private float _bodyDamping = 12f;

        [SyncVar] private Vector3 _syncLookDirection = Vector3.forward;
        [SyncVar] private bool _syncIsMoving;

        /// <summary>
        /// Cleared through SetEnabled to freeze local rotation and stop sending updates; remote
        /// players ignore it.
        /// </summary>
        private bool _enabled = true;

        private Vector3 _headAngularVelocity = Vector3.zero;
        private Vector3 _bodyAngularVelocity = Vector3.zero;

        private IInputSystem _inputSystem;

        public Transform HeadTransform => _head;

        public void SetEnabled(bool enabled) => _enabled = enabled;

        private void Start()
        {
            _inputSystem = ServiceLocator.G.Get<IInputSystem>();
        }

        private void Update()
        {
            if (isLocalPlayer)
                HandleLocalPlayer();
            else
                HandleRemotePlayer();
        }

        private void HandleLocalPlayer()
        {
            if (!_enabled) return;
            if(_cameraTransform == null) return;
            // Skips when another object is registered as the client's local player.
            if (NetworkClient.localPlayer != null && netIdentity != NetworkClient.localPlayer) return;

            Vector3 targetLookDirection = _cameraTransform.forward;
            targetLookDirection.Normalize();

            // Normalize leaves a zero vector at zero, and LookRotation needs a non-zero direction.
            if (targetLookDirection == Vector3.zero) return;

            bool moveInput = _inputSystem.MoveDirection.sqrMagnitude > 0.01f;

            ApplyRotation(targetLookDirection, moveInput);

            // Sends only on a noticeable change: 0.001 on the squared distance is about 0.03
            // between unit vectors, roughly 1.8 degrees.
            if (Vector3.SqrMagnitude(_syncLookDirection - targetLookDirection) > 0.001f || _syncIsMoving != moveInput)
            {
                CmdUpdateLookState(targetLookDirection, moveInput);

                // Writing locally makes the next frame compare against what was just sent, not the
                // older server value, so the command is not repeated every frame until the server
                // update arrives.
                _syncLookDirection = targetLookDirection;
                _syncIsMoving = moveInput;
            }
        }

        private void HandleRemotePlayer()
        {
            if (_syncLookDirection == Vector3.zero) return;
            
            ApplyRotation(_syncLookDirection, _syncIsMoving);
        }

        private void ApplyRotation(Vector3 lookDirection, bool isMoving)
        {
            // --- HEAD (Pitch + Yaw) ---
            Quaternion headTargetRot = Quaternion.LookRotation(lookDirection);
            _head.rotation = ApplySpring(_head.rotation, headTargetRot, _headStiffness, _headDamping,
                ref _headAngularVelocity);

            // --- BODY (Yaw only) ---
            Vector3 yawDir = new Vector3(lookDirection.x, 0, lookDirection.z);
            // Looking almost straight up or down leaves no usable horizontal part, so the body
            // keeps its current facing.
            if (yawDir.sqrMagnitude < 0.001f) yawDir = _body.forward;
            else yawDir.Normalize();

            bool forceBodyRotation = isMoving;
            if (!isMoving)
            {
                // E.g. with a limit of 70, a look yaw 80 degrees from the body's facing forces the
                // body to turn even when standing still.
                float currentHeadBodyAngle = Mathf.Abs(Vector3.SignedAngle(_body.forward, yawDir, Vector3.up));
                if (currentHeadBodyAngle > _maxHeadAngle) forceBodyRotation = true;
            }

            if (forceBodyRotation)
            {
                Quaternion bodyTargetRot = Quaternion.LookRotation(yawDir);
                _body.rotation = ApplySpring(_body.rotation, bodyTargetRot, _bodyStiffness, _bodyDamping,
                    ref _bodyAngularVelocity);
            }
            else
            {
                // With no target the body coasts: velocity shrinks by damping times frame time
                // each frame, e.g. 12 × 0.02 removes 24 percent.
                _bodyAngularVelocity -= _bodyAngularVelocity * _bodyDamping * Time.deltaTime;
                if (_bodyAngularVelocity.sqrMagnitude > 0.0001f)
                {
                    _body.rotation = Quaternion.AngleAxis(_bodyAngularVelocity.magnitude * Mathf.Rad2Deg * Time.deltaTime, _bodyAngularVelocity.normalized) * _body.rotation;
                }
                else
                {
                    _bodyAngularVelocity = Vector3.zero;
                }
            }

            // --- CLAMPING ---
            Quaternion diff = Quaternion.Inverse(_body.rotation) * _head.rotation;
            diff.ToAngleAxis(out float angle, out Vector3 axis);

            // ToAngleAxis yields 0..360; the shift makes e.g. 300 read as -60, so the limit
            // applies both ways.
            if (angle > 180f) angle -= 360f;

            if (Mathf.Abs(angle) > _maxHeadAngle)
            {
                // Keeps the axis and cuts the angle to the limit, e.g. 85 becomes 70.
                diff = Quaternion.AngleAxis(Mathf.Sign(angle) * _maxHeadAngle, axis);

                _head.rotation = _body.rotation * diff;

                // Drops the head's stored spin so it starts from rest at the limit next frame.
                _headAngularVelocity = Vector3.zero;
            }
        }

        private Quaternion ApplySpring(
            Quaternion currentRotation,
            Quaternion targetRotation,
            float stiffness,
            float damping,
            ref Vector3 angularVelocity)
        {
            // Same spring as the hands: returns the rotation stepped by the updated velocity, or
            // the target with velocity zeroed once the remaining angle is negligible.
            Quaternion deltaRotation = targetRotation * Quaternion.Inverse(currentRotation);
            deltaRotation.ToAngleAxis(out float angle, out Vector3 axis);

            if (angle > 0.001f && !float.IsNaN(axis.x))
            {
                angle = Mathf.DeltaAngle(0, angle) * Mathf.Deg2Rad;

                Vector3 springForce = axis * (angle * stiffness);
                Vector3 dampingForce = angularVelocity * damping;

                angularVelocity += (springForce - dampingForce) * Time.deltaTime;

                return Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * Time.deltaTime, angularVelocity.normalized) * currentRotation;
            }

            angularVelocity = Vector3.zero;
            return targetRotation;
        }

        [Command]
        private void CmdUpdateLookState(Vector3 lookDirection, bool isMoving)
        {
            // Runs on the server; the SyncVars then replicate to other clients, whose
            // HandleRemotePlayer applies them.
            _syncLookDirection = lookDirection;
            _syncIsMoving = isMoving;
        }
    }
}
