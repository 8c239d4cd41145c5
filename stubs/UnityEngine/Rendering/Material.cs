// Stand-in for Unity's Material: a shader and the property values the game sets on it.
namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        private readonly ShaderProperties _properties = new ShaderProperties();

        [SerializeField] private Shader _shader;

        public Material(Shader shader)
        {
            _shader = shader;
        }

        /// <summary>A copy with the source's shader and every property value.</summary>
        public Material(Material source)
        {
            _shader = source._shader;
            name = source.name;
            _properties.CopyFrom(source._properties);
        }

        public Shader shader => _shader;

        public Color color
        {
            get => GetColor(ColorId);
            set => SetColor(ColorId, value);
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetFloat(int nameID, float value) => _properties.SetFloat(nameID, value);

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        public float GetFloat(int nameID) => _properties.GetFloat(nameID);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public void SetColor(int nameID, Color value) => _properties.SetVector(nameID, value);

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        public Color GetColor(int nameID) => _properties.GetVector(nameID);

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);

        public void SetVector(int nameID, Vector4 value) => _properties.SetVector(nameID, value);
    }
}
