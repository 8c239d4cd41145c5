/*
 * Picks one item from its entries at random, with each entry's chance proportional to its weight.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Infrastructure.Core.Interactions.World;
using UnityEngine;

namespace Game.Infrastructure.Core.Space.SpaceStation.Data
{
    [CreateAssetMenu(fileName = "RoomLootTable", menuName = "Configs/Generation/RoomLootTable")]
    public class RoomLootTable : ScriptableObject
    {
        [SerializeField] private List<LootEntry> LootEntries = new();

        public ItemData GetRandomItem()
        {
            if (LootEntries.Count == 0)
            {
                return null;
            }
            
            // Example: weights 10 and 30 give a total of 40, so a roll of 0 to 9 returns the first
            // item and 10 to 39 the second. Entries with weight 0 are never picked, and if every
            // weight is 0 the method returns null.
            int totalWeight = LootEntries.Sum(e => e.Weight);
            var randomWeight = Random.Range(0, totalWeight);
            
            var currentWeight = 0;
            
            foreach (var entry in LootEntries)
            {
                currentWeight += entry.Weight;
                if (randomWeight < currentWeight)
                {
                    return entry.Item;
                }
            }
            
            return null; 
        }
    }
}
