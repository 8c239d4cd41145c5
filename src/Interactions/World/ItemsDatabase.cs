/*
 * Asset listing every item type, exposed as a read-only list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World
{
    [CreateAssetMenu(fileName = "ItemsDatabase", menuName = "Configs/Items/ItemsDatabase")]
    public class ItemsDatabase : ScriptableObject
    {
        [SerializeField] private List<ItemData> _items = new List<ItemData>();
        
        public IReadOnlyList<ItemData> Items => _items;

        /// <summary>
        /// Removes entries whose Id repeats, keeping the first one. All null entries share the key
        /// null, so at most one null survives.
        /// </summary>
        private void OnValidate()
        {
            _items = _items?
                .DistinctBy(x => x?.Id)
                .ToList();
        }
    }
}
