// Stand-in for Unity UI's Slider: a value kept within minValue..maxValue, with onValueChanged on change.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private bool _wholeNumbers;
        [SerializeField] private float _value;

        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float minValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                Set(_value);
            }
        }

        public float maxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                Set(_value);
            }
        }

        public float value
        {
            get => _value;
            set => Set(value);
        }

        private void Set(float input)
        {
            float newValue = Mathf.Clamp(input, _minValue, _maxValue);

            if (_wholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }

            if (newValue == _value)
            {
                return;
            }

            _value = newValue;
            onValueChanged.Invoke(newValue);
        }
    }
}
