/*
 * Mirrors the shop terminal's currently displayed item in the icon, name and cost fields, updating
 * on each change the terminal reports.
 */
using Game.Infrastructure.Core.Shop;
using Game.Infrastructure.Core.Shop.Configs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Ship
{
    public class ShopTerminalUI : MonoBehaviour
    {
        [SerializeField] private ShopTerminal _terminal;
        [SerializeField] private Image _itemIcon;
        [SerializeField] private TMP_Text _itemNameText;
        [SerializeField] private TMP_Text _itemCostText;

        private void Start()
        {
            // The view subscribes first, then draws the current item only when the catalog has
            // entries, so no item is read from an empty or missing catalog.
            _terminal.OnDisplayItemChanged += UpdateUI;
            
            // Initial update
            if (_terminal.Catalog != null && _terminal.Catalog.Count > 0)
                UpdateUI(_terminal.GetCurrentItem());
        }

        private void UpdateUI(ShopItemConfig itemConfig)
        {
            _itemIcon.sprite = itemConfig.Icon;
            _itemNameText.text = itemConfig.DisplayName;
            // The dollar sign goes before the cost: 50 shows as "$50".
            _itemCostText.text = $"${itemConfig.Cost}";
        }

        private void OnDestroy()
        {
            if(_terminal != null)
                _terminal.OnDisplayItemChanged -= UpdateUI;
        }
    }
}
