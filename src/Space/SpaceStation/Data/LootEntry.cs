/*
 * One weighted item choice in a room loot table; the weight defaults to 10.
 */
using System;
using Game.Infrastructure.Core.Interactions.World;

namespace Game.Infrastructure.Core.Space.SpaceStation.Data
{
    [Serializable]
    public class LootEntry
    {
        public ItemData Item;
        public int Weight = 10;
    }
}
