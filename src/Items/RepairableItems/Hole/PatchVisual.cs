/*
 * Serializable pairing of an item with the prefab shown as its patch.
 */
using System;
using Game.Infrastructure.Core.Interactions.World;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.RepairableItems.Hole
{
    [Serializable]
    public class PatchVisual
    {
        public ItemData ItemData;
        public GameObject VisualPrefab;
    }
}
