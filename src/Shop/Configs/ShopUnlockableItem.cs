/*
 * Shop entry that sells a one-time unlock: it can be bought only while its Id is not yet unlocked,
 * and buying it unlocks that Id in the unlocks service.
 */
using Game.Infrastructure.Core.Services.Unlock;
using Game.Infrastructure.Injection;
using UnityEngine;

namespace Game.Infrastructure.Core.Shop.Configs
{
    [CreateAssetMenu(
        menuName = "Configs/Shop/UnlockableItem", 
        fileName = "ShopUnlockableItem")]
    public class ShopUnlockableItem : ShopItemConfig
    {
        [SerializeField] private int _id;
        [SerializeField] private Sprite _icon;
        [SerializeField] private string _displayName;
        
        public override int Id => _id;
        public override Sprite Icon => _icon;
        public override string DisplayName => _displayName;
        
        public override bool CanBuy(ShopTerminal terminal)
        {
            return !ServiceLocator.G.Get<IUnlocksService>().IsUnlocked(Id);
        }

        public override void ProcessPurchase(ShopTerminal terminal)
        {
            ServiceLocator.G.Get<IUnlocksService>().Unlock(Id);
        }
        
        /// <summary>
        /// In the editor, an Id left at 0 is filled with the hash of the asset's name, so an asset
        /// named Printer gets the Id that world items check; an Id that is already non-zero is kept
        /// even if the asset is renamed.
        /// </summary>
        private void OnValidate()
        {
            if (!string.IsNullOrEmpty(name) && _id == 0)
            {
                _id = Animator.StringToHash(name);
            }
        }
    }
}
