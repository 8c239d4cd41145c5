/*
 * Server-side repair target. Clients ask CanUseItem, GetUseHint and GetUseHoldTime, and each
 * answer is looked up in _acceptedItems by item id. The server records the item being used through
 * SetRepairInProgress, and Repair pays the reward once, marks the object repaired and clears that
 * id. Both values are SyncVars, and the repaired hook copies the flag into a reactive property for
 * observers. _moneyService is fetched in OnStartServer, so ApplyReward needs that to have run
 * first.
 */
using System;
using System.Collections.Generic;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Services.Money;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Networks;
using Mirror;
using R3;
using UnityEngine;
using Random = System.Random;

namespace Game.Infrastructure.Core.Items.RepairableItems
{
    public abstract class BaseRepairableItem : NetworkBehaviour, IItemReceiver
    {
        private static readonly Random AnchorRandom = new();

        [SerializeField] private int _reward;
        [SerializeField] private AcceptedItemConfig[] _acceptedItems;
        [SerializeField] private List<NetworkIdentity> _generationItems;
        
        /// <summary>
        /// Set only on the server in ApplyReward. Clients learn the change through
        /// OnRepairedStateChanged.
        /// </summary>
        [SyncVar(hook = nameof(OnRepairedStateChanged))]
        protected bool _isRepaired;
        
        /// <summary>
        /// -1 means no item is in progress. SetRepairInProgress sets it, and Repair puts it back to
        /// -1.
        /// </summary>
        [SyncVar(hook = nameof(OnRepairInProgressChanged))]
        protected int _inProgressItemId = -1;
        
        [field: SerializeField] public RepairableItemType Type { get; private set; }
        
        public int Reward => _reward;
        public bool IsRepaired => _isRepaired;
        public ReadOnlyReactiveProperty<bool> IsRepairedReactive => _isRepairedReactive;
        
        /// <summary>
        /// Written only by OnRepairedStateChanged, so it follows the synced flag.
        /// </summary>
        private readonly ReactiveProperty<bool> _isRepairedReactive = new(false);

        private IMoneyService _moneyService;

        public override void OnStartServer()
        {
            // _moneyService stays null until this runs, and ApplyReward calls it.
            _moneyService = ServiceLocator.G.Get<IMoneyService>();
        }

        public bool CanUseItem(ItemData itemData)
        {
            // A repaired object accepts nothing. Otherwise an item is usable only when its id
            // matches a non-null accepted config.
            if (IsRepaired || itemData == null) return false;
            return TryGetItemConfig(itemData.Id, out _);
        }

        public string GetUseHint(ItemData itemData)
        {
            // Unlike CanUseItem, this ignores the repaired state. A null or unlisted item gets an
            // empty hint.
            if (itemData != null && TryGetItemConfig(itemData.Id, out AcceptedItemConfig config))
                return config.UseHint;
            return string.Empty;
        }

        public virtual float GetUseHoldTime(ItemData itemData)
        {
            if (itemData != null && TryGetItemConfig(itemData.Id, out AcceptedItemConfig config))
                return config.HoldTime;
            return 0f;
        }

        [Server]
        public virtual void Repair()
        {
            // A second call returns here. ApplyReward also checks the same flag, so the reward is
            // paid at most once.
            if (IsRepaired) return;

            ApplyReward();

            _inProgressItemId = -1;
        }
        
        [Server]
        public void GenerateItems(List<Transform> itemAnchors)
        {
            // Random start anchor, then items are placed round-robin; three items on two anchors
            // starting at 1 land on 1, 0, 1. One generator for all, since ones made in the same
            // tick would start alike.
            int anchorIndex = AnchorRandom.Next(0, itemAnchors.Count);
            GameNetworkManager networkManager = NetworkManager.singleton as GameNetworkManager;
            
            foreach (NetworkIdentity item in _generationItems)
            {
                // The modulo keeps the index inside the list. itemAnchors must be non-empty
                // whenever _generationItems has entries.
                Transform currentAnchor = itemAnchors[anchorIndex++ % itemAnchors.Count];
                NetworkIdentity spawnedItem = Instantiate(item, currentAnchor.position, currentAnchor.rotation);
                
                // The item is moved into the anchor's scene before Spawn, so it is spawned in that
                // scene.
                networkManager.MoveObjectToScene(spawnedItem, currentAnchor.gameObject.scene.name, isServerBuild: true);
                NetworkServer.Spawn(spawnedItem.gameObject);
            }
        }
        
        [Server]
        public void SetRepairInProgress(int itemId)
        {
            // Once repaired, in-progress updates are ignored, which leaves _inProgressItemId as
            // Repair set it.
            if (IsRepaired) return;
            
            _inProgressItemId = itemId;
        }

        /// <summary>
        /// Money is added before the flag is set. The guard means a repeated call from a subclass
        /// pays nothing extra.
        /// </summary>
        protected void ApplyReward()
        {
            if(IsRepaired) return;
            
            _moneyService.AddMoney(_reward);
            _isRepaired = true;
        }

        protected virtual void OnRepairedStateChanged(bool oldState, bool newState)
        {
            _isRepairedReactive.Value = newState;
        }
        
        protected virtual void OnRepairInProgressChanged(int oldId, int newId) {}

        private bool TryGetItemConfig(int itemId, out AcceptedItemConfig config)
        {
            // The first entry whose id matches wins. Entries with a null AcceptedItem are skipped,
            // and no match returns false with a default config.
            foreach (AcceptedItemConfig item in _acceptedItems)
            {
                if (item.AcceptedItem == null) continue;
                
                if (item.AcceptedItem.Id == itemId)
                {
                    config = item;
                    return true;
                }
            }
            
            config = default;
            return false;
        }
    }
}
