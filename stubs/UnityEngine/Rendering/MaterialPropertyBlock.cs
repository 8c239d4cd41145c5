// Stand-in for Unity's MaterialPropertyBlock: per-renderer property overrides.
namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderProperties Properties = new ShaderProperties();

        public void Clear() => Properties.Clear();

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetFloat(int nameID, float value) => Properties.SetFloat(nameID, value);

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        public float GetFloat(int nameID) => Properties.GetFloat(nameID);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public void SetColor(int nameID, Color value) => Properties.SetVector(nameID, value);

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        public Color GetColor(int nameID) => Properties.GetVector(nameID);

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);

        public void SetVector(int nameID, Vector4 value) => Properties.SetVector(nameID, value);

        public Vector4 GetVector(string name) => Properties.GetVector(Shader.PropertyToID(name));
    }
}
