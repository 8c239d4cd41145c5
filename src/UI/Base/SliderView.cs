/*
 * Shows a slider's value in a text label with a set number of decimal places and updates it on
 * every change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Base
{
    public class SliderView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _text;
        [SerializeField] private int _digits;
        [SerializeField] private Slider _slider;

        private void Start()
        {
            _slider.onValueChanged.AddListener(OnSliderValueChanged);
            // Shows the starting value at once, because the listener fires only on later changes.
            OnSliderValueChanged(_slider.value);
        }

        private void OnSliderValueChanged(float value)
        {
            // With _digits 2, a value of 0.5 shows as 0.50.
            _text.text = value.ToString($"F{_digits}");
        }

        private void OnDestroy()
        {
            _slider.onValueChanged.RemoveListener(OnSliderValueChanged);
        }
    }
}
