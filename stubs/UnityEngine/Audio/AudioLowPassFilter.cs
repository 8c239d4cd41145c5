// Stand-in for Unity's AudioLowPassFilter: a recorder of its cutoff and enabled state.
namespace UnityEngine
{
    public sealed class AudioLowPassFilter : Behaviour
    {
        [SerializeField] private float _cutoffFrequency = 5000f;

        public float cutoffFrequency
        {
            get => _cutoffFrequency;
            set => _cutoffFrequency = value;
        }
    }
}
