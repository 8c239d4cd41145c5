// Stand-in for Cinemachine's CinemachineBasicMultiChannelPerlin: the noise gains as data.
using UnityEngine;

namespace Unity.Cinemachine
{
    public class CinemachineBasicMultiChannelPerlin : MonoBehaviour
    {
        public float AmplitudeGain = 1f;
        public float FrequencyGain = 1f;
    }
}
