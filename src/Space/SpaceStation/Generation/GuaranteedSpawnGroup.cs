/*
 * Serializable settings for spawning a set number of one repairable item prefab across a list of
 * anchor transforms.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Items.RepairableItems;
using UnityEngine;

namespace Game.Infrastructure.Core.Space.SpaceStation.Generation
{
    [System.Serializable]
    public class GuaranteedSpawnGroup
    {
        public BaseRepairableItem Prefab; 
        public int SpawnCount = 1;
        public List<Transform> Anchors = new List<Transform>();
    }
}
