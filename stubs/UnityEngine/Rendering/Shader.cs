// Stand-in for Unity's Shader: property ids, named shaders and recorded global values.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<int, Vector4> _globalVectors = new Dictionary<int, Vector4>();

        private Shader()
        {
        }

        public static int PropertyToID(string name) => StableHash.Of(name);

        /// <summary>Every shader name exists here: the first lookup makes it, later ones return the same shader.</summary>
        public static Shader Find(string name)
        {
            if (!_shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                _shaders[name] = shader;
            }

            return shader;
        }

        public static void SetGlobalVector(string name, Vector4 value) => SetGlobalVector(PropertyToID(name), value);

        public static void SetGlobalVector(int nameID, Vector4 value) => _globalVectors[nameID] = value;

        public static Vector4 GetGlobalVector(string name) => GetGlobalVector(PropertyToID(name));

        public static Vector4 GetGlobalVector(int nameID) => _globalVectors.TryGetValue(nameID, out Vector4 value) ? value : Vector4.zero;
    }
}
