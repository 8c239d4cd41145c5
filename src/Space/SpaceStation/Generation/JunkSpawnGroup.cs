/*
 * Serializable settings for one junk spawn group: a room loot table, a gizmo color, optional links
 * to a decoration and a closed door, and its anchor data.
 */
using Game.Infrastructure.Core.Space.SpaceStation.Data;
using UnityEngine;
using System.Collections.Generic;

namespace Game.Infrastructure.Core.Space.SpaceStation.Generation
{
    [System.Serializable]
    public class JunkSpawnGroup
    {
        public RoomLootTable LootTable; 
        public Color GizmoColor = Color.green;
        public GameObject TiedToDecoration; 
        public SpaceStationRoomAnchor TiedToClosedDoor; 
        public List<JunkAnchorData> Anchors = new List<JunkAnchorData>();
    }
}
