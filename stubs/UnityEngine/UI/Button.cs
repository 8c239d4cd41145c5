// Stand-in for Unity UI's Button: a click is onClick.Invoke(), done by whoever presses it.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
