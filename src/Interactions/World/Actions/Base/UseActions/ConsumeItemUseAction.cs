/*
 * Use action that marks the held consumable as consumed. CanUse rejects an item that is already
 * consumed, and CompleteUse sets the flag and writes the re-serialized state back through the
 * inventory. Both methods read whichever slot is at CurrentSlotIndex at the moment they are
 * called.
 */
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Inventory;
using Mirror;
using System;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World.Actions.Base.UseActions
{
    /// <summary>
    /// Represents a use action that consumes the currently held item.
    /// </summary>
    [Serializable]
    public class ConsumeItemUseAction : ItemUseAction
    {
        public override bool CanUse(SteamPlayer steamPlayer, NetworkBehaviour target) 
        { 
            if (!steamPlayer.TryGetComponent<PlayerInventory>(out var inventory))
                return false;
            
            var activeSlot = inventory.Slots[inventory.CurrentSlotIndex];
            // A null or empty slot state yields a new ConsumableData with its default values.
            var data = ItemStateData.Deserialize<ConsumableData>(activeSlot.State);
            return !data.IsConsumed;
        }
        
        public override void CompleteUse(SteamPlayer steamPlayer, NetworkBehaviour target)
        {
            if (!steamPlayer.TryGetComponent<PlayerInventory>(out var inventory))
                return;

            var activeSlot = inventory.Slots[inventory.CurrentSlotIndex];
            var data = ItemStateData.Deserialize<ConsumableData>(activeSlot.State);

            // This is checked again because CompleteUse does not depend on CanUse having run; an
            // already consumed item leaves the inventory untouched.
            if (data.IsConsumed) 
                return;

            data.IsConsumed = true;

            inventory.ChangeItemData(data.Serialize());
        }
    }
}
