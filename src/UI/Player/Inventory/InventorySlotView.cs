/*
 * One inventory slot on screen: an icon image and a selection highlight. An empty slot keeps its
 * icon image but makes it fully transparent instead of hiding it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Player.Inventory
{
    public class InventorySlotView : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Image _selectHover;

        private Color _disabledColor;

        private void Start()
        {
            _disabledColor = Color.white;
            // White with alpha 0 is the transparent color used for an empty slot.
            _disabledColor.a = 0;
            _icon.color = _disabledColor;
        }

        public void SetIcon(Sprite sprite)
        {
            // A null sprite clears the slot back to the transparent color.
            if (sprite == null)
            {
                _icon.color = _disabledColor;
                _icon.sprite = null;
            }
            else
            {
                _icon.color = Color.white;
                _icon.sprite = sprite;   
            }
        }
        
        public void Select()
        {
            _selectHover.gameObject.SetActive(true);
        }

        public void Deselect()
        {
            _selectHover.gameObject.SetActive(false);
        }
    }
}
