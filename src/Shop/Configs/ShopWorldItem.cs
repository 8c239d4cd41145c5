/*
 * Shop entry for a physical item: its identity and icon come from the item data, and buying it
 * queues that data on the terminal's printer.
 */
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Services.Unlock;
using Game.Infrastructure.Injection;
using UnityEngine;

namespace Game.Infrastructure.Core.Shop.Configs
{
    [CreateAssetMenu(
        menuName = "Configs/Shop/WorldItem", 
        fileName = "ShopWorldItem")]
    public class ShopWorldItem : ShopItemConfig
    {
        [SerializeField] 
        private ItemData _itemData;

        public override int Id => _itemData.Id;
        public override Sprite Icon => _itemData.Icon;
        public override string DisplayName => _itemData.name;
        
        /// <summary>
        /// It can be bought only once the Id hashed from the name Printer is unlocked; this check
        /// does not use the item's own Id.
        /// </summary>
        public override bool CanBuy(ShopTerminal terminal)
        {
            return ServiceLocator.G.Get<IUnlocksService>().IsUnlocked(Animator.StringToHash("Printer"));
        }

        public override void ProcessPurchase(ShopTerminal terminal)
        {
            terminal.Printer.QueueForPrinting(_itemData);
        }
    }
}
