// Stand-in for the property store shared by Unity's Material and MaterialPropertyBlock.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Floats and vectors keyed by property id; colours are kept as vectors, so SetColor and
    /// GetVector agree as they do in Unity. Unset properties read as zero.
    /// </summary>
    internal sealed class ShaderProperties
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Vector4> _vectors = new Dictionary<int, Vector4>();

        internal bool IsEmpty => _floats.Count == 0 && _vectors.Count == 0;

        internal void SetFloat(int id, float value) => _floats[id] = value;

        internal float GetFloat(int id) => _floats.TryGetValue(id, out float value) ? value : 0f;

        internal void SetVector(int id, Vector4 value) => _vectors[id] = value;

        internal Vector4 GetVector(int id) => _vectors.TryGetValue(id, out Vector4 value) ? value : Vector4.zero;

        internal void Clear()
        {
            _floats.Clear();
            _vectors.Clear();
        }

        internal void CopyFrom(ShaderProperties other)
        {
            Clear();

            foreach (var pair in other._floats)
                _floats[pair.Key] = pair.Value;

            foreach (var pair in other._vectors)
                _vectors[pair.Key] = pair.Value;
        }
    }
}
