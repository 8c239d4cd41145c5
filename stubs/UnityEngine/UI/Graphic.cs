// Stand-in for Unity UI's Graphic, Image and RawImage: what they show, kept as data.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        /// <summary>
        /// Only stores the value; Unity's Graphic also marks its vertices dirty so the mesh is
        /// rebuilt.
        /// </summary>
        [SerializeField] private Color _color = Color.white;

        public virtual Color color
        {
            get => _color;
            set => _color = value;
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private float _fillAmount = 1f;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }

        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture _texture;

        public Texture texture
        {
            get => _texture;
            set => _texture = value;
        }
    }
}
