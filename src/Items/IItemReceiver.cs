/*
 * Contract for objects that take a held item: whether it applies, its hint text and its hold time.
 */
using Game.Infrastructure.Core.Interactions.World;

namespace Game.Infrastructure.Core.Items
{
    public interface IItemReceiver
    {
        bool CanUseItem(ItemData itemData);
        string GetUseHint(ItemData itemData);
        float GetUseHoldTime(ItemData itemData);
    }
}
