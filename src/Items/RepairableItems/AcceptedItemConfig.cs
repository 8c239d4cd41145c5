/*
 * Serializable pairing of an accepted item with the hint text and hold time for using it.
 */
using System;
using Game.Infrastructure.Core.Interactions.World;

namespace Game.Infrastructure.Core.Items.RepairableItems
{
    [Serializable]
    public class AcceptedItemConfig
    {
        public ItemData AcceptedItem;
        public string UseHint;
        public float HoldTime;
    }
}
