/*
 * Networked room of a generated space station that fills itself with loot and repairable items on
 * the server and tracks whether it is powered. On server start it picks one decoration from
 * _randomEnable and syncs that choice so clients show the same one. Junk groups can depend on that
 * choice and on whether a doorway anchor is connected. Repairable items placed here feed their
 * repaired state into SetPowered, which reaches clients through a SyncVar hook and then the
 * IsPowered property. Overlaps tests whether the room's box colliders intersect outside geometry
 * on a given layer.
 */
using System;
using System.Collections.Generic;
using Game.Infrastructure.Core.Interactions;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Items.RepairableItems;
using Game.Infrastructure.Networks;
using Mirror;
using R3;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Game.Infrastructure.Core.Space.SpaceStation.Generation
{
    [RequireComponent(typeof(NetworkIdentity))]
    public class SpaceStationRoom : NetworkBehaviour
    {
        /// <summary>
        /// Margin used to shrink the overlap boxes, so rooms whose colliders only touch face to
        /// face are not reported as overlapping.
        /// </summary>
        private const float Padding = 0.01f;

        private static readonly System.Random AnchorRandom = new();

        [field: SerializeField] public bool IsHallway { get; private set; }
        
        [SerializeField] private List<SpaceStationRoomAnchor> _anchors = new();
        [SerializeField] private List<BoxCollider> _overlapColliders = new();
        
        [SerializeField] private List<Transform> _repairableAnchors = new();
        [SerializeField] private List<Transform> _itemsAnchors = new();
        
        [SerializeField] private List<RepairableItemType> _repairableItemTypes = new();
        
        [SerializeField] private List<JunkSpawnGroup> _junkGroups = new();
        [SerializeField] private List<GuaranteedSpawnGroup> _guaranteedGroups = new();
        
        [SerializeField] private List<GameObject> _randomEnable;
        
        /// <summary>
        /// Power state written by the server; its hook copies each change into _isPowered on
        /// clients.
        /// </summary>
        [SyncVar(hook = nameof(OnPoweredSyncChanged))] private bool _syncIsPowered;
        /// <summary>
        /// Index of the one _randomEnable object to show, chosen on the server and synced to
        /// clients.
        /// </summary>
        [SyncVar] private int _randomEnableIndex;

        private readonly ReactiveProperty<bool> _isPowered = new(false);
        
        public ReadOnlyReactiveProperty<bool> IsPowered => _isPowered;
        
        public IReadOnlyList<SpaceStationRoomAnchor> Anchors => _anchors;
        public IReadOnlyList<Transform> ItemAnchors => _itemsAnchors;
        
        public bool RepairableAttached { get; private set; }

        public override void OnStartServer()
        {
            // Random.Range excludes an int upper bound, so the index stays inside the list; with
            // an empty list it is 0.
            _randomEnableIndex = Random.Range(0, _randomEnable.Count);
        }

        [Server]
        public void GenerateJunk()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            
            if (_junkGroups.Count == 0)
            {
                return;
            }

            // The chosen decoration, or null when the index is out of range; a null choice blocks
            // every group that is tied to a decoration.
            var randomEnable = (_randomEnable.Count > 0 && _randomEnableIndex >= 0 && _randomEnableIndex < _randomEnable.Count) 
                ? _randomEnable[_randomEnableIndex] : null;
            
            foreach (var group in _junkGroups)
            {
                if (group.LootTable == null)
                {
                    continue;
                }

                if (group.TiedToDecoration != null && group.TiedToDecoration != randomEnable)
                {
                    continue;
                }

                // Groups tied to a doorway anchor spawn only while that anchor is unconnected,
                // which is while its wall is shown.
                if (group.TiedToClosedDoor != null && group.TiedToClosedDoor.IsConnected)
                {
                    continue;
                }
            
                foreach (var data in group.Anchors)
                {
                    // Random.value lies between 0 and 1, so a chance of 0.3 spawns on about 30
                    // percent of anchors and a chance of 1 always spawns.
                    if (data.Anchor == null || Random.value > data.SpawnChance)
                    {
                        continue;
                    }

                    ItemData itemData = group.LootTable.GetRandomItem();
                    
                    if (itemData != null && itemData.WorldItemPrefab != null)
                    {
                        GameObject spawnedObject = Instantiate(
                            itemData.WorldItemPrefab.gameObject, 
                            data.Anchor.position, 
                            data.Anchor.rotation);
                        
                        GameNetworkManager manager = NetworkManager.singleton as GameNetworkManager;
                        NetworkIdentity identity = spawnedObject.GetComponent<NetworkIdentity>();
                        
                        if (manager != null && identity != null) 
                        {
                            // Puts the new item in the same scene as this room before it is
                            // spawned on the network.
                            manager.MoveObjectToScene(identity, gameObject.scene.name);
                        }
                        
                        NetworkServer.Spawn(spawnedObject);
                    }
                }
            }
        }

        [Server]
        public void GenerateGuaranteedItems()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            
            if (_guaranteedGroups.Count == 0)
            {
                return;
            }

            GameNetworkManager manager = NetworkManager.singleton as GameNetworkManager;
            
            foreach (var group in _guaranteedGroups)
            {
                if (group.Prefab == null || group.Anchors.Count == 0 || group.SpawnCount <= 0)
                {
                    continue;
                }

                List<Transform> shuffledAnchors = new(group.Anchors);
            
                // Shuffles a copy of the group's anchors, so the group's own list keeps its order.
                // Range's upper bound is exclusive, so i + 1 lets an anchor stay in its place.
                for (var i = shuffledAnchors.Count - 1; i > 0; i--)
                {
                    int randomIndex = Random.Range(0, i + 1);
                    (shuffledAnchors[i], shuffledAnchors[randomIndex]) = (shuffledAnchors[randomIndex], shuffledAnchors[i]);
                }

                // Taking the first N shuffled anchors gives distinct random places: with 5
                // anchors, a count of 2 spawns 2 items and a count of 8 spawns 5.
                int actualSpawnCount = Mathf.Min(group.SpawnCount, shuffledAnchors.Count);

                for (var i = 0; i < actualSpawnCount; i++)
                {
                    Transform anchor = shuffledAnchors[i];
                    if (anchor == null)
                    {
                        continue;
                    }
                    
                    BaseRepairableItem repairableItem = Instantiate(group.Prefab, anchor.position, anchor.rotation);
                    NetworkIdentity identity = repairableItem.GetComponent<NetworkIdentity>();

                    if (manager != null && identity != null) 
                    {
                        manager.MoveObjectToScene(identity, gameObject.scene.name);
                    }
                    
                    NetworkServer.Spawn(repairableItem.gameObject);
                    // Each repairable's repaired state drives the room's power, so when there are
                    // several the latest change wins; the subscription ends when this room is
                    // destroyed.
                    repairableItem.IsRepairedReactive.Subscribe(repaired =>
                    {
                        SetPowered(repaired);
                    }).RegisterTo(destroyCancellationToken);

                    RepairableAttached = true;
                }
            }
        }

        [Server]
        public bool GenerateRepairable(BaseRepairableItem item)
        {
            if (!NetworkServer.active)
            {
                return false;
            }
            
            // Rejects an item whose type this room does not accept, or any item if the room has no
            // repairable anchors; the caller gets false and the item is not moved.
            if (!_repairableItemTypes.Contains(item.Type) || _repairableAnchors.Count == 0)
            {
                return false;
            }

            // Uses System.Random rather than UnityEngine.Random, so this pick does not advance
            // Unity's random state; one generator for all rooms, since ones made in the same tick
            // would pick alike.
            Transform randomAnchor = _repairableAnchors[AnchorRandom.Next(_repairableAnchors.Count)];
            
            item.transform.position = randomAnchor.transform.position;
            item.transform.rotation = randomAnchor.transform.rotation;
            item.GenerateItems(_itemsAnchors);

            RepairableAttached = true;

            item.IsRepairedReactive.Subscribe(repaired =>
            {
                SetPowered(repaired);
            }).RegisterTo(destroyCancellationToken);
            
            return true;
        }

        /// <summary>
        /// Hides every optional decoration and shows only the one whose index came from the server,
        /// so all clients match.
        /// </summary>
        public override void OnStartClient()
        {
            if (_randomEnable.Count == 0)
            {
                return;
            }
            
            foreach (GameObject obj in _randomEnable)
            {
                obj.SetActive(false);
            }

            _randomEnable[_randomEnableIndex].SetActive(true);
        }

        /// <summary>
        /// Returns true if any enabled box collider under this room touches a collider on
        /// dungeonLayer that is outside this room's hierarchy; the colliders are read from the
        /// children on each call.
        /// </summary>
        public bool Overlaps(LayerMask dungeonLayer)
        {
            // Pushes recent transform moves to the physics system, so a room that was just
            // positioned is tested where it now stands.
            Physics.SyncTransforms();
            BoxCollider[] colliders = GetComponentsInChildren<BoxCollider>();
            
            if (colliders.Length == 0)
            {
                return false;
            }
            
            var physicsScene = gameObject.scene.GetPhysicsScene();
            
            foreach (BoxCollider col in colliders)
            {
                if (!col || !col.enabled)
                {
                    continue;
                }

                Vector3 center = col.transform.TransformPoint(col.center);
                Quaternion rot = col.transform.rotation;
                
                // The box is sized in world space from the collider size and the absolute lossy
                // scale, because OverlapBox takes world half extents.
                Vector3 lossyScale = col.transform.lossyScale;
                Vector3 size = new(
                    col.size.x * Mathf.Abs(lossyScale.x),
                    col.size.y * Mathf.Abs(lossyScale.y),
                    col.size.z * Mathf.Abs(lossyScale.z)
                );
                
                // Each half extent shrinks by twice Padding, so a collider 4 units wide is tested
                // with a half width of 1.98; the floor of 0.001 keeps thin colliders from reaching
                // zero or below.
                Vector3 halfExtents = size * 0.5f - Vector3.one * (Padding * 2f);
                
                halfExtents = Vector3.Max(halfExtents, Vector3.one * 0.001f);
                
                // Hits past 200 are not returned, and triggers count as hits.
                Collider[] overlaps = new Collider[200];
                int count = physicsScene.OverlapBox(center, halfExtents, overlaps, rot, dungeonLayer, QueryTriggerInteraction.Collide);

                for (var i = 0; i < count; i++)
                {
                    if (!overlaps[i].transform.IsChildOf(transform))
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        [Server]
        private void SetPowered(bool isPowered)
        {
            if (!NetworkServer.active)
            {
                return;
            }

            _syncIsPowered = isPowered;
        }
        
        private void OnPoweredSyncChanged(bool oldVal, bool newVal)
        {
            _isPowered.Value = newVal;
        }
    }
}
