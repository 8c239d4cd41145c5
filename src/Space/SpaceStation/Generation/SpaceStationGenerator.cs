/*
 * Builds a station layout on the server by growing outward from a start room. It repeatedly picks
 * a random open doorway anchor, tries shuffled room prefabs and each of their anchors against it,
 * and keeps the first aligned placement that overlaps nothing on the collision layer. The
 * spawned-room list and the open-anchor list are the shared state: each placement adds the room
 * and its still-unconnected anchors, and using an anchor takes it off the open list. After growth,
 * a special room is tried and coinciding leftover anchors may be joined into loops. Repairable
 * items then go to non-hallway rooms, each room spawns its junk and guaranteed items, and network
 * observers are rebuilt.
 */
using System;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mirror;
using Game.Infrastructure.Core.Items.RepairableItems;
using Game.Infrastructure.Injection.ServiceLocator;
using Game.Infrastructure.Networks;
using Game.Infrastructure.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Infrastructure.Core.Space.SpaceStation.Generation
{
    public class SpaceStationGenerator : NetworkBehaviour, ISpaceStationGenerator, IService
    {
        [SerializeField] private List<SpaceStationRoom> _roomPrefabs = new List<SpaceStationRoom>();
        [SerializeField] private List<BaseRepairableItem> _repairableItems = new List<BaseRepairableItem>();
        
        /// <summary>
        /// Probability that a pair of coinciding leftover anchors is joined in
        /// CloseRemainingAnchors; at 0.25, about one draw in four succeeds.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField] private float _loopChance = 0.25f; 
        /// <summary>
        /// Turns the repairable count into the starting room target; for example, 4 repairables
        /// times 3 gives 12 rooms.
        /// </summary>
        [SerializeField] private int _repairableRoomMultiplier = 3; 
        [SerializeField] private SpaceStationRoom _startSpaceStationRoomPrefab;
        
        [SerializeField] private LayerMask _dungeonCollisionLayer;

        [Header("TESTING")]
        [SerializeField] private SpaceStationRoom _specialRoomPrefab;

        private readonly List<SpaceStationRoom> _spawnedRooms = new List<SpaceStationRoom>();
        /// <summary>
        /// Unconnected anchors of placed rooms; growth picks from this list, and each successful
        /// placement removes the anchor it used.
        /// </summary>
        private readonly List<SpaceStationRoomAnchor> _openAnchors = new List<SpaceStationRoomAnchor>();
        private readonly List<Transform> _itemsAnchors = new List<Transform>();
        private CancellationTokenSource _tokenSource;
        public Transform PlayerSpawnPoint { get; private set; }

        /// <summary>
        /// Returns null if the server is not active, and an empty list on cancellation or any other
        /// exception. Otherwise it returns the internal spawned-room list itself, which the next
        /// call clears.
        /// </summary>
        [Server]
        public async UniTask<List<SpaceStationRoom>> GenerateAsync(int repairableCount, int seed, CancellationToken token)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'UniTask<List<SpaceStationRoom>> SpaceStationGenerator.GenerateAsync(int,int,CancellationToken)' called when server was not active");
                return default;
            }

            try
            {
                int targetRoomCount = repairableCount * _repairableRoomMultiplier;
                System.Random random = new System.Random(seed);
                
                ClearDungeon();
                
                Scene currentScene = SceneManager.GetSceneByName("GenerationTest");
                
                // InstantiateAsync yields an array of instances; only the first is used as the
                // start room.
                var newRooms = await UnityEngine.Object.InstantiateAsync(
                    _startSpaceStationRoomPrefab, 
                    Vector3.zero, 
                    Quaternion.identity
                );
                
                SpaceStationRoom currentRoom = newRooms[0];
                
                if (currentRoom == null)
                    return new List<SpaceStationRoom>();
                
                var gameManager = NetworkManager.singleton as GameNetworkManager;
                gameManager.MoveObjectToScene(currentRoom.netIdentity, currentScene.name);
                NetworkServer.Spawn(currentRoom.gameObject);
                
                _spawnedRooms.Add(currentRoom);
                PlayerSpawnPoint = currentRoom.transform;

                RegisterOpenAnchors(currentRoom);
                var attempts = 0;

                // Stops when no open anchors remain, the room target is reached, or attempts reach
                // five times the current target; because the target can grow, so does the cap, so
                // a target of 12 allows 60 attempts, and 65 after one hallway.
                while (_openAnchors.Count > 0 && _spawnedRooms.Count < targetRoomCount && attempts < targetRoomCount * 5)
                {
                    token.ThrowIfCancellationRequested();
                    
                    attempts++;
                    int randomAnchorIndex = random.Next(_openAnchors.Count);
                    SpaceStationRoomAnchor targetAnchor = _openAnchors[randomAnchorIndex];
                    // TryPlaceRandomRoom returns true only when the placed room is a hallway, so a
                    // failed attempt and a placed normal room both give false.
                    bool success = await TryPlaceRandomRoom(targetAnchor, _roomPrefabs, random);
                    
                    if (success)
                    {
                        // Raising the target for each placed hallway means hallways effectively do
                        // not count toward the room total.
                        targetRoomCount++; 
                    }
                    // Waits one fixed update between attempts; a cancelled token also throws here.
                    await UniTask.WaitForFixedUpdate(token);
                }
                
                await  GenerateTestSpecialRoom();
                
                // Uses a fresh Random from the same seed, so its draws do not depend on how many
                // numbers growth consumed.
                CloseRemainingAnchors(seed);
                GenerateRepairable(repairableCount);

                foreach (SpaceStationRoom room in _spawnedRooms)
                {
                    if (room != null)
                    {
                        room.GenerateJunk();
                        room.GenerateGuaranteedItems();
                    }
                }
                
                // Recomputes observers for every network-spawned identity, so the rooms and items
                // created above are accounted for in visibility.
                foreach (NetworkIdentity item in NetworkServer.spawned.Values)
                {
                    NetworkServer.RebuildObservers(item, false);
                }
                return _spawnedRooms;
            }
            catch (OperationCanceledException)
            {
                this.Log("Dungeon generation was canceled.");
                return new List<SpaceStationRoom>();
            }
            catch (Exception exception)
            {
                Debug.LogError($"Error during dungeon generation: {exception}");
                return new List<SpaceStationRoom>();
            }
        }

        /// <summary>
        /// Tries each prefab in shuffled order against one target anchor, and each anchor of that
        /// instance in shuffled order; the first non-overlapping fit is spawned and kept. Returns
        /// the placed room's IsHallway, or false if nothing fit, in which case the target anchor
        /// stays open for later attempts.
        /// </summary>
        [Server]
        private async UniTask<bool> TryPlaceRandomRoom(SpaceStationRoomAnchor targetAnchor, List<SpaceStationRoom> prefabsToTry, System.Random random)
        {
            Scene currentScene = SceneManager.GetSceneByName("GenerationTest");
            
            // A shuffled copy leaves the caller's prefab list in its order, while the seeded
            // Random makes the order repeatable.
            List<SpaceStationRoom> shuffledPrefabs = new List<SpaceStationRoom>(prefabsToTry);
            ShuffleList(shuffledPrefabs, random);
            
            foreach (SpaceStationRoom prefab in shuffledPrefabs)
            {
                var newRooms = await UnityEngine.Object.InstantiateAsync(prefab, Vector3.zero, Quaternion.identity);
                
                SpaceStationRoom newRoom = newRooms[0];
                
                var gameManager = NetworkManager.singleton as GameNetworkManager;
                gameManager.MoveObjectToScene(newRoom.netIdentity, currentScene.name);
                
                Physics.SyncTransforms();
                
                List<SpaceStationRoomAnchor> shuffledAnchors = new List<SpaceStationRoomAnchor>(newRoom.Anchors);
                ShuffleList(shuffledAnchors, random);

                foreach (SpaceStationRoomAnchor roomAnchor in shuffledAnchors)
                {
                    AlignRoomToAnchor(newRoom, roomAnchor, targetAnchor);
                    // Required after each alignment, because moving a transform does not update
                    // physics queries until transforms are synced.
                    Physics.SyncTransforms();

                    if (!newRoom.Overlaps(_dungeonCollisionLayer))
                    {
                        // Both anchors are marked connected before RegisterOpenAnchors runs, so
                        // the new room's used anchor is not added to the open list.
                        roomAnchor.SetConnected(true);
                        targetAnchor.SetConnected(true);
                        _openAnchors.Remove(targetAnchor);
                        
                        NetworkServer.Spawn(newRoom.gameObject);
                        _spawnedRooms.Add(newRoom);
                        _itemsAnchors.AddRange(newRoom.ItemAnchors);
                        
                        RegisterOpenAnchors(newRoom);
                        return newRoom.IsHallway;
                    }
                }
                
                // Deactivated first because Destroy only takes effect later in the frame, and this
                // room's colliders must not block the next prefab's overlap checks.
                newRoom.gameObject.SetActive(false); 
                UnityEngine.Object.Destroy(newRoom.gameObject);
            }
            return false;
        }

        /// <summary>
        /// Rotates and then moves the room so its anchor sits on the target anchor facing the
        /// opposite way, like two doors meeting.
        /// </summary>
        [Server]
        private void AlignRoomToAnchor(SpaceStationRoom room, SpaceStationRoomAnchor roomAnchor, SpaceStationRoomAnchor targetAnchor)
        {
            Quaternion relativeRotation = Quaternion.Inverse(room.transform.rotation) * roomAnchor.transform.rotation;
            Quaternion targetRotation = Quaternion.LookRotation(-targetAnchor.transform.forward, targetAnchor.transform.up);
            // Solves roomRotation * relativeRotation = targetRotation; for a target anchor facing
            // +Z, the room anchor ends up facing -Z with the same up.
            room.transform.rotation = targetRotation * Quaternion.Inverse(relativeRotation);

            // Computed after rotating, because rotating the room changes the anchor's world
            // position.
            Vector3 translationDelta = targetAnchor.transform.position - roomAnchor.transform.position;
            room.transform.position += translationDelta;
        }

        [Server]
        private void RegisterOpenAnchors(SpaceStationRoom spaceStationRoom)
        {
            foreach (SpaceStationRoomAnchor anchor in spaceStationRoom.Anchors)
            {
                if (!anchor.IsConnected)
                {
                    _openAnchors.Add(anchor);
                }
            }
        }

        /// <summary>
        /// Finds open anchors that lie within 0.1 units of another open anchor and, with
        /// probability _loopChance, joins each such pair into a loop. Then it empties the open
        /// list, leaving unjoined anchors unconnected.
        /// </summary>
        [Server]
        private void CloseRemainingAnchors(int seed)
        {
            System.Random random = new System.Random(seed);
            List<SpaceStationRoomAnchor> openAnchorsCopy = new List<SpaceStationRoomAnchor>(_openAnchors);
            
            foreach (SpaceStationRoomAnchor anchor in openAnchorsCopy)
            {
                if (!anchor.IsConnected)
                {
                    SpaceStationRoomAnchor matchingAnchor = openAnchorsCopy.Find(other => 
                        other != anchor && 
                        !other.IsConnected && 
                        Vector3.Distance(other.transform.position, anchor.transform.position) < 0.1f
                    );

                    // A draw happens only when a partner exists, so the number of draws depends on
                    // the layout. A pair left unjoined is tested again when its partner's turn
                    // comes.
                    if (matchingAnchor != null && random.NextDouble() < _loopChance)
                    {
                        anchor.SetConnected(true);
                        matchingAnchor.SetConnected(true);
                    }
                }
            }
            _openAnchors.Clear();
        }

        /// <summary>
        /// Places up to count repairable items, at most one per non-hallway room, and stops early
        /// when no free room remains.
        /// </summary>
        [Server]
        private void GenerateRepairable(int count)
        {
            if (_repairableItems.Count == 0)
            {
                return;
            }

            List<SpaceStationRoom> availableRooms = _spawnedRooms.Where(r => !r.IsHallway).ToList();
            // Unseeded, so which prefab and room each repairable gets is not tied to the
            // generation seed.
            System.Random random = new System.Random();
            
            for (int i = 0; i < count; i++)
            {
                // The item exists before a room is chosen, so each path where it is not placed
                // destroys it.
                var item = UnityEngine.Object.Instantiate(_repairableItems[random.Next(_repairableItems.Count)]);
                availableRooms = availableRooms.Where(r => !r.RepairableAttached).ToList();

                // With no free room left, this item is destroyed and the rest of the count is
                // abandoned.
                if (availableRooms.Count == 0)
                {
                    this.LogError("No more rooms for generate repairables");
                    UnityEngine.Object.Destroy(item.gameObject);
                    return;
                }
                
                int tryCount = 0;
                bool isAttached = false;
                int startIndex = random.Next(availableRooms.Count);
                
                while (tryCount < availableRooms.Count && !isAttached)
                {
                    tryCount++;
                    // The index advances before use, so the scan starts one past startIndex and
                    // wraps around to visit each room once; with 3 rooms and a start of 1, it
                    // tries 2, 0, then 1.
                    int currentIndex = (startIndex + tryCount) % availableRooms.Count;

                    // The room decides whether it takes the item; only then is the item moved into
                    // the scene and network-spawned.
                    if (availableRooms[currentIndex].GenerateRepairable(item))
                    {
                        isAttached = true; 
                        var gameManager = NetworkManager.singleton as GameNetworkManager;
                        gameManager.MoveObjectToScene(item.netIdentity, "GenerationTest");
                        NetworkServer.Spawn(item.gameObject);
                    }
                }
                
                if (!isAttached)
                {
                    UnityEngine.Object.Destroy(item.gameObject); 
                }
            }
        }
        
        /// <summary>
        /// Tries open anchors and room anchors in list order, without randomness; if no fit is
        /// found, the instance is deactivated and destroyed.
        /// </summary>
        [Server]
        private async UniTask<bool> GenerateTestSpecialRoom()
        {
            Scene testScene = SceneManager.GetSceneByName("GenerationTest");
            var newRoom = Instantiate(_specialRoomPrefab, Vector3.zero, Quaternion.identity);

            GameNetworkManager gameManager = NetworkManager.singleton as GameNetworkManager;

            if (testScene.isLoaded && newRoom.gameObject.scene != testScene)
            {
                gameManager.MoveObjectToScene(newRoom.netIdentity, testScene.name);
            }
            Physics.SyncTransforms();
            
            foreach (SpaceStationRoomAnchor targetAnchor in _openAnchors)
            {
                foreach (SpaceStationRoomAnchor roomAnchor in newRoom.Anchors)
                {
                    AlignRoomToAnchor(newRoom, roomAnchor, targetAnchor);
                    Physics.SyncTransforms();

                    if (!newRoom.Overlaps(_dungeonCollisionLayer))
                    {
                        roomAnchor.SetConnected(true);
                        targetAnchor.SetConnected(true);
                        // The return right after removing from _openAnchors keeps the foreach from
                        // continuing over the changed list.
                        _openAnchors.Remove(targetAnchor);
                        NetworkServer.Spawn(newRoom.gameObject);
                        
                        _spawnedRooms.Add(newRoom);
                        _itemsAnchors.AddRange(newRoom.ItemAnchors);
                        
                        RegisterOpenAnchors(newRoom);
                        return newRoom.IsHallway;
                    }
                }
            }
            
            newRoom.gameObject.SetActive(false);
            Destroy(newRoom.gameObject); 
            return false;
        }
        
        /// <summary>
        /// Network-destroys the previous run's rooms, skipping null entries, and empties the room
        /// and open-anchor lists.
        /// </summary>
        [Server]
        private void ClearDungeon()
        {
            foreach (SpaceStationRoom spaceStationRoom in _spawnedRooms)
            {
                if (spaceStationRoom != null)
                {
                    NetworkServer.Destroy(spaceStationRoom.gameObject);
                }
            }
            _spawnedRooms.Clear();
            _openAnchors.Clear();
        }
        
        /// <summary>
        /// Fisher-Yates shuffle in place: each position from the end swaps with a random index at
        /// or below it, so a 3-item list draws from 0..2, then 0..1. Each call consumes draws from
        /// the shared Random, which shifts later choices.
        /// </summary>
        private void ShuffleList<T>(List<T> list, System.Random random)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int randomIndex = random.Next(i + 1);
                (list[i], list[randomIndex]) = (list[randomIndex], list[i]);
            }
        }

        /// <summary>
        /// Setting the source to null after cancelling and disposing it makes a repeated stop do
        /// nothing.
        /// </summary>
        public override void OnStopServer()
        {
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = null;
        }
    }
}
