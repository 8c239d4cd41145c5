// Stand-in for Cinemachine's CinemachinePanTilt: pan and tilt axes that turn the camera each LateUpdate.
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Cinemachine
{
    public class CinemachinePanTilt : MonoBehaviour, IInputAxisOwner
    {
        internal const string PanName = "Look X (Pan)";
        internal const string TiltName = "Look Y (Tilt)";

        private static readonly (string, bool)[] _axes = { (PanName, false), (TiltName, true) };

        /// <summary>Yaw in degrees around the parent's up.</summary>
        public InputAxis PanAxis = new InputAxis(-180f, 180f, true);

        /// <summary>Pitch in degrees; positive looks down, as Unity's x rotation does.</summary>
        public InputAxis TiltAxis = new InputAxis(-70f, 70f, false);

        IReadOnlyList<(string name, bool vertical)> IInputAxisOwner.Axes => _axes;

        void IInputAxisOwner.AddToAxis(string name, float amount)
        {
            if (name == PanName)
            {
                PanAxis.Value += amount;
                PanAxis.Validate();
            }
            else if (name == TiltName)
            {
                TiltAxis.Value += amount;
                TiltAxis.Validate();
            }
        }

        internal void TakeRotation(Quaternion localRotation)
        {
            var euler = localRotation.eulerAngles;
            PanAxis.Value = Mathf.DeltaAngle(0f, euler.y);
            TiltAxis.Value = Mathf.DeltaAngle(0f, euler.x);
            PanAxis.Validate();
            TiltAxis.Validate();
        }

        private void LateUpdate()
        {
            PanAxis.Validate();
            TiltAxis.Validate();
            transform.localRotation = Quaternion.Euler(TiltAxis.Value, PanAxis.Value, 0f);
        }
    }
}
