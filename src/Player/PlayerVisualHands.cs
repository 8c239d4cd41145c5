/*
 * Moves the visual hands with spring-damper motion. Rotation is pulled toward the head's forward
 * direction, and frame-to-frame turns of the target transform add extra spin. Height is pulled
 * toward the target's Y plus the offset captured in Start. Only the Y of the position is written;
 * X and Z are left untouched.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Player
{
    public class PlayerVisualHands : MonoBehaviour
    {
        [SerializeField] private Transform _targetTransform;
        [SerializeField] private Transform _headTransform;

        [SerializeField] private float _stiffness = 200f;
        [SerializeField] private float _damping = 15f;
        [SerializeField] private float _positionStiffness = 200f;
        [SerializeField] private float _positionDamping = 15f;

        [SerializeField] private float _trembleFromRotation = 1f;
        [SerializeField] private float _trembleFromXAxis = 1f;

        private float _springY;
        private float _verticalVelocity;
        private float _positionOffsetY;

        private Quaternion _previousTargetRotation;
        private Vector3 _angularVelocity = Vector3.zero;

        private void Start()
        {
            // The vertical offset is captured once here and kept fixed, so the hands settle back
            // to the same height relative to the target.
            _springY = transform.position.y;
            _positionOffsetY = transform.position.y - _targetTransform.position.y;
            _previousTargetRotation = _targetTransform.rotation;
        }

        private void Update()
        {
            var deltaRotation = _targetTransform.rotation * Quaternion.Inverse(_previousTargetRotation);
            _previousTargetRotation = _targetTransform.rotation;

            deltaRotation.ToAngleAxis(out var angle, out var axis);
            var trembleVelocity = Vector3.zero;

            // Near-zero turns are skipped, and so is a NaN axis. The tremble is added to angular
            // velocity without scaling by deltaTime, so it acts as a per-frame impulse. For
            // example, a 2° turn gives 0.0349 rad × _trembleFromRotation along the turn axis, plus
            // the part of the axis lying along transform.right times _trembleFromXAxis.
            if (angle > 0.001f && !float.IsNaN(axis.x))
            {
                var angleInRadians = angle * Mathf.Deg2Rad;
                trembleVelocity = axis * (angleInRadians * _trembleFromRotation);
                trembleVelocity += transform.right * (Vector3.Dot(axis, transform.right) * angleInRadians *
                                                      _trembleFromXAxis);
            }

            // LookRotation uses world up here, so any roll of the head is not copied to the hands.
            var targetRotation = Quaternion.LookRotation(_headTransform.forward);
            var currentRotation = transform.rotation;
            var rotationDiff = targetRotation * Quaternion.Inverse(currentRotation);

            rotationDiff.ToAngleAxis(out var diffAngle, out var diffAxis);

            if (diffAngle > 0.001f && !float.IsNaN(diffAxis.x))
            {
                // ToAngleAxis gives 0..360 degrees, and DeltaAngle wraps that into -180..180, so
                // the spring always pulls the short way. For example, 350° becomes -10°, which is
                // about -0.1745 rad.
                diffAngle = Mathf.DeltaAngle(0, diffAngle) * Mathf.Deg2Rad;
                var spring = diffAxis * (diffAngle * _stiffness);
                var dampingForce = _angularVelocity * _damping;
                var acceleration = spring - dampingForce;
                _angularVelocity += acceleration * Time.deltaTime;
                _angularVelocity += trembleVelocity;

                var rotationChange = Quaternion.AngleAxis(
                    _angularVelocity.magnitude * Mathf.Rad2Deg * Time.deltaTime,
                    _angularVelocity.normalized
                );
                transform.rotation = rotationChange * currentRotation;
            }
            else
            {
                // When the hands are already aligned, they snap to the target and lose all angular
                // velocity, including this frame's tremble.
                transform.rotation = targetRotation;
                _angularVelocity = Vector3.zero;
            }

            var targetY = _targetTransform.position.y + _positionOffsetY;
            var deltaY = targetY - _springY;

            // Velocity is updated before position (semi-implicit Euler). For example, with deltaY
            // 0.1, stiffness 200, zero velocity and deltaTime 0.016, velocity becomes 0.32.
            _verticalVelocity += (deltaY * _positionStiffness - _verticalVelocity * _positionDamping) * Time.deltaTime;

            // Once the hands are both close to the target and slow, they snap to it, so tiny
            // oscillations do not go on forever.
            if (Mathf.Abs(deltaY) < 0.001f && Mathf.Abs(_verticalVelocity) < 0.01f)
            {
                _springY = targetY;
                _verticalVelocity = 0f;
            }
            else
            {
                _springY += _verticalVelocity * Time.deltaTime;
            }

            var finalPos = transform.position;
            finalPos.y = _springY;
            transform.position = finalPos;
        }
    }
}
