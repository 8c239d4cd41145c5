// Stand-in for Unity UI's Selectable: the interactable flag shared by buttons, toggles and sliders.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool _interactable = true;

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }
    }
}
