// Stand-in for Unity's Light: records the colour and intensity a scene sets; enabled comes from Behaviour.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private float _intensity = 1f;

        public Color color
        {
            get => _color;
            set => _color = value;
        }

        public float intensity
        {
            get => _intensity;
            set => _intensity = value;
        }
    }
}
