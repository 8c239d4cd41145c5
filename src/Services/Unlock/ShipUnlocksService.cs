/*
 * Keeps unlocked item IDs in a Mirror SyncHashSet that only the server changes, and turns each
 * addition seen on a client into an emission on an R3 Subject. IsUnlocked reads the local
 * replicated set. The client subscribes to additions in OnStartClient, unsubscribes in
 * OnStopClient, and the Subject is disposed when the object is destroyed.
 */
using Game.Infrastructure.Injection.ServiceLocator;
using Game.Infrastructure.Utils;
using Mirror;
using R3;
using UnityEngine;


namespace Game.Infrastructure.Core.Services.Unlock
{
    public class ShipUnlocksService : NetworkBehaviour, IUnlocksService
    {
        private readonly SyncHashSet<int> _unlockedId = new SyncHashSet<int>();

        private readonly Subject<int> _onItemUnlocked = new Subject<int>();

        public Observable<int> OnItemUnlocked => _onItemUnlocked;

        public override void OnStartClient()
        {
            _unlockedId.OnAdd += OnItemAdded;
        }

        [Server]
        public void Unlock(int id)
        {
            // HashSet.Add returns false for an ID that is already unlocked, so only new unlocks
            // are logged and replicated.
            if (_unlockedId.Add(id))
                this.Log($"Unlocked new static item with ID: {id}");
        }
        
        public bool IsUnlocked(int id) => _unlockedId.Contains(id);

        /// <summary>
        /// Subscribers to OnItemUnlocked get the newly added ID.
        /// </summary>
        private void OnItemAdded(int item) => _onItemUnlocked.OnNext(item);
        
        public override void OnStopClient()
        {
            _unlockedId.OnAdd -= OnItemAdded;
        }

        private void OnDestroy()
        {
            // Completes the Subject for its subscribers once the object is destroyed.
            _onItemUnlocked.Dispose();
        }
    }
}
