// Stand-in for Unity's VisualEffect (VFX Graph): records play state and exposed float properties.
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public sealed class VisualEffect : Behaviour
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();

        /// <summary>Not Unity's: true after Play until Stop (read-back for tests).</summary>
        public bool IsPlaying { get; private set; }

        public void Play() => IsPlaying = true;

        public void Stop() => IsPlaying = false;

        public void SetFloat(string name, float f) => _floats[Shader.PropertyToID(name)] = f;

        public float GetFloat(string name) => _floats.TryGetValue(Shader.PropertyToID(name), out float f) ? f : 0f;
    }
}
