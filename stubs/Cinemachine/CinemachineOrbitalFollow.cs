// Stand-in for Cinemachine's CinemachineOrbitalFollow: orbits the camera's tracking target at a radius, facing it.
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Cinemachine
{
    public class CinemachineOrbitalFollow : MonoBehaviour, IInputAxisOwner
    {
        internal const string HorizontalName = "Look Orbit X";
        internal const string VerticalName = "Look Orbit Y";

        private static readonly (string, bool)[] _axes = { (HorizontalName, false), (VerticalName, true) };

        public float Radius = 10f;

        /// <summary>Degrees around the target's up; 0 is behind it (toward -z).</summary>
        public InputAxis HorizontalAxis = new InputAxis(-180f, 180f, true);

        /// <summary>Degrees above the target's horizon.</summary>
        public InputAxis VerticalAxis = new InputAxis(-10f, 45f, false);

        IReadOnlyList<(string name, bool vertical)> IInputAxisOwner.Axes => _axes;

        void IInputAxisOwner.AddToAxis(string name, float amount)
        {
            if (name == HorizontalName)
            {
                HorizontalAxis.Value += amount;
                HorizontalAxis.Validate();
            }
            else if (name == VerticalName)
            {
                VerticalAxis.Value += amount;
                VerticalAxis.Validate();
            }
        }

        private void LateUpdate()
        {
            HorizontalAxis.Validate();
            VerticalAxis.Validate();

            if (!TryGetComponent(out CinemachineCamera cinemachineCamera))
            {
                return;
            }

            var target = cinemachineCamera.Target.TrackingTarget;
            if (target == null)
            {
                return;
            }

            var offset = Quaternion.Euler(VerticalAxis.Value, HorizontalAxis.Value, 0f) * new Vector3(0f, 0f, -Radius);
            transform.position = target.position + offset;

            var lookAt = cinemachineCamera.Target.LookAtTarget != null ? cinemachineCamera.Target.LookAtTarget : target;
            if ((lookAt.position - transform.position).sqrMagnitude > 1e-6f)
            {
                // Turns the camera to face the look-at target here, whereas Cinemachine's
                // OrbitalFollow only sets the position and leaves rotation to a separate aim
                // component.
                transform.LookAt(lookAt);
            }
        }
    }
}
