/*
 * A secondary interaction point with its own accepted-item list, gated by a main repairable.
 * CanUseItem refuses every item when _mainRepairable is unassigned or already repaired. Hint and
 * hold time come only from this point's configs, and this class performs no repair itself, only
 * exposing MainRepairable to callers.
 */
using Game.Infrastructure.Core.Interactions.World;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.RepairableItems
{
    public class RepairPoint : NetworkBehaviour, IItemReceiver
    {
        [SerializeField] private BaseRepairableItem _mainRepairable;
        [SerializeField] private AcceptedItemConfig[] _acceptedItems;
        
        public BaseRepairableItem MainRepairable => _mainRepairable;
        
        public bool CanUseItem(ItemData itemData)
        {
            // An unassigned main repairable makes this point unusable for every item.
            if (_mainRepairable == null || _mainRepairable.IsRepaired || itemData == null) 
                return false;
            
            return TryGetItemConfig(itemData.Id, out _);
        }

        public string GetUseHint(ItemData itemData)
        {
            // This does not check the main repairable, so a hint can still show after it is
            // repaired.
            if (itemData != null && TryGetItemConfig(itemData.Id, out AcceptedItemConfig config))
                return config.UseHint;
            return string.Empty;
        }

        public float GetUseHoldTime(ItemData itemData)
        {
            if (itemData != null && TryGetItemConfig(itemData.Id, out AcceptedItemConfig config))
                return config.HoldTime;
            return 0f;
        }

        private bool TryGetItemConfig(int itemId, out AcceptedItemConfig config)
        {
            foreach (AcceptedItemConfig item in _acceptedItems)
            {
                // The first non-null entry with a matching id wins.
                if (item.AcceptedItem != null && item.AcceptedItem.Id == itemId)
                {
                    config = item;
                    return true;
                }
            }
            
            config = default;
            return false;
        }
    }
}
