// Stand-in for TextMeshPro's TMP_Text and TextMeshProUGUI: the text and colour a label shows.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string _text = "";

        public virtual string text
        {
            get => _text;
            set => _text = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
