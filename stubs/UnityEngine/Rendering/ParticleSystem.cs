// Stand-in for Unity's ParticleSystem: records play state and whether emission is on.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private bool _emissionEnabled = true;

        private bool _isPlaying;

        public bool isPlaying => _isPlaying;

        /// <summary>A view onto this system's emission settings; setting through a copy still applies.</summary>
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => _isPlaying = true;

        public void Stop() => _isPlaying = false;

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get => _system._emissionEnabled;
                set => _system._emissionEnabled = value;
            }
        }
    }
}
