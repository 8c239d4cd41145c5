// Stand-in for Unity's Canvas and CanvasGroup: recorders of enabled state and group alpha.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;

        public float alpha
        {
            get => _alpha;
            set => _alpha = Mathf.Clamp01(value);
        }
    }
}
