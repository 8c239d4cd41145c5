// Stand-in for Unity UI's Toggle: isOn, with onValueChanged fired when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [SerializeField] private bool _isOn;

        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                {
                    return;
                }

                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
