// Stand-in for TextMeshPro's TMP_Dropdown: options and a chosen index, with onValueChanged on change.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Choices are made only by setting value, because this stub has no popup list to click.
    /// </summary>
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string _text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                _text = text;
            }

            public string text
            {
                get => _text;
                set => _text = value;
            }
        }

        [SerializeField] private TMP_Text _captionText;
        [SerializeField] private List<OptionData> _options = new List<OptionData>();
        [SerializeField] private int _value;

        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();

        public List<OptionData> options
        {
            get => _options;
            set
            {
                _options = value;
                RefreshShownValue();
            }
        }

        public int value
        {
            get => _value;
            set
            {
                // Clamps before comparing, so setting 5 with 3 options while on index 2 fires no
                // event; TextMeshPro compares first, so it fires with 2 again.
                int newValue = _options.Count == 0 ? 0 : Mathf.Clamp(value, 0, _options.Count - 1);

                if (newValue == _value)
                {
                    return;
                }

                _value = newValue;
                RefreshShownValue();
                onValueChanged.Invoke(newValue);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                _options.Add(new OptionData(option));
            }

            RefreshShownValue();
        }

        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (_captionText == null)
            {
                return;
            }

            _captionText.text = _value >= 0 && _value < _options.Count ? _options[_value].text : "";
        }
    }
}
