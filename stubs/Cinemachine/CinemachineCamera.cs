// Stand-in for Cinemachine's CinemachineCamera: lens and targets as data, and ForceCameraPosition.
using System;
using UnityEngine;

namespace Unity.Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
    }

    [Serializable]
    public struct CameraTarget
    {
        public Transform TrackingTarget;
        public Transform LookAtTarget;
    }

    public class CinemachineCamera : MonoBehaviour
    {
        public LensSettings Lens = new LensSettings { FieldOfView = 60f };
        public CameraTarget Target;

        /// <summary>Puts the camera at a position and rotation; a pan-tilt on it takes the rotation over.</summary>
        public void ForceCameraPosition(Vector3 pos, Quaternion rot)
        {
            transform.SetPositionAndRotation(pos, rot);

            if (TryGetComponent(out CinemachinePanTilt panTilt))
            {
                panTilt.TakeRotation(transform.localRotation);
            }
        }
    }
}
