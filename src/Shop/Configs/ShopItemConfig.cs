/*
 * Base asset for shop catalog entries: subclasses supply identity and display data, and decide
 * whether the terminal may sell the item and what buying it does.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Shop.Configs
{
    public abstract class ShopItemConfig : ScriptableObject
    {
        public abstract int Id { get; }
        public abstract Sprite Icon { get; }
        public abstract string DisplayName { get; }
        
        [field: SerializeField]
        public int Cost { get; private set; }

        public virtual bool CanBuy(ShopTerminal terminal) => true;
        public abstract void ProcessPurchase(ShopTerminal terminal);
    }
}
