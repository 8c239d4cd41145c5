/*
 * Use action that repairs a target with the held item. StartUse marks the target as being repaired
 * by that item id, and StopUse clears the mark with -1. CompleteUse repairs the target and removes
 * the item from the player's inventory. Every step first resolves the target through
 * GetRepairable, so a repair point and its main repairable are handled the same way.
 */
using System;
using Game.Infrastructure.Core.Items.RepairableItems;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Inventory;
using JetBrains.Annotations;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World.Actions.Base.UseActions
{
    [Serializable]
    public class RepairTargetUseAction : ItemUseAction
    {
        protected BaseRepairableItem GetRepairable(NetworkBehaviour target)
        {
            if (target == null) return null;

            // A RepairPoint is checked first and redirects to its main repairable, so an object
            // that carries both components resolves to the point's target.
            if (target.TryGetComponent<RepairPoint>(out var repairPoint))
                return repairPoint.MainRepairable;

            return target.TryGetComponent<BaseRepairableItem>(out var repairable) ? repairable : null;
        }

        public override bool CanUse(SteamPlayer steamPlayer, NetworkBehaviour target)
        {
            BaseRepairableItem repairable = GetRepairable(target);
            // Already repaired targets are refused, which matches the early return in CompleteUse.
            return repairable != null && !repairable.IsRepaired;
        }

        public override void StartUse(SteamPlayer steamPlayer, [CanBeNull] NetworkBehaviour target)
        {
            BaseRepairableItem repairable = GetRepairable(target);

            if (repairable != null)
            {
                int itemId = GetCurrentItemId(steamPlayer);
                repairable.SetRepairInProgress(itemId);
            }
        }

        public override void StopUse(SteamPlayer steamPlayer, [CanBeNull] NetworkBehaviour target)
        {
            BaseRepairableItem repairable = GetRepairable(target);

            if (repairable != null)
                repairable.SetRepairInProgress(-1);
        }

        public override void CompleteUse(SteamPlayer steamPlayer, [CanBeNull] NetworkBehaviour target)
        {
            BaseRepairableItem repairable = GetRepairable(target);
            if (repairable == null || repairable.IsRepaired) return;

            // The id is read from the current slot at completion, so the item removed is whatever
            // the player holds at that moment.
            int itemId = GetCurrentItemId(steamPlayer);
            repairable.Repair();

            if (steamPlayer.TryGetComponent<PlayerInventory>(out var inventory))
                inventory.RemoveItem(itemId);
        }

        protected int GetCurrentItemId(SteamPlayer steamPlayer)
        {
            if (!steamPlayer.TryGetComponent<PlayerInventory>(out var inventory))
                return -1;

            ItemSlot slot = inventory.Slots[inventory.CurrentSlotIndex];

            // -1 covers both a missing inventory and an empty slot; StopUse passes the same value
            // to mean no repair is in progress.
            return slot.IsEmpty ? -1 : slot.Id;
        }
    }
}
