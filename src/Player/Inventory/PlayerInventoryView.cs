/*
 * Drives a networked player's first-person held item and item throwing. On the server it listens
 * for the charge's death event and drops every held item into the world. On the local player it
 * follows inventory and input events, replacing the first-person item model and the hands animator
 * controller whenever the held item changes. A throw begins on input, charges each frame in Update
 * into a 0–1 multiplier, and finishes with a command. That command has the server spawn the world
 * item, push it, and remove it from the inventory.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using Game.Infrastructure.Core.Input;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Player.Charge;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Networks;
using Game.Infrastructure.Utils;
using Mirror;
using R3;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Inventory
{
    public class PlayerInventoryView : NetworkBehaviour
    {
        [SerializeField] private Animator _clientHandsAnimator;
        [SerializeField] private RuntimeAnimatorController _defaultHandsAnimator;

        [SerializeField] private Transform _itemAnchor;
        [SerializeField] private Transform _throwItemPoint;

        [SerializeField] private float _throwForce;
        /// <summary>
        /// Seconds of holding needed to reach full throw strength; Update adds deltaTime divided by
        /// this value to the multiplier.
        /// </summary>
        [SerializeField] private float _throwForceTime;

        [SerializeField] private ItemsDatabase _itemsDatabase;
        [SerializeField] private PlayerItemUsage _playerItemUsage;

        [SerializeField] private PlayerVisualHandsView _playerVisualHandsView;

        private readonly int _pickUpAnimation = Animator.StringToHash("PickUp");
        private readonly int _idleAnimation = Animator.StringToHash("Idle");
        private readonly int _openAnimation = Animator.StringToHash("Open");
        private readonly int _aimAnimation = Animator.StringToHash("StartAim");

        /// <summary>
        /// Current throw charge in the range 0 to 1, exposed read-only so other code can observe
        /// it.
        /// </summary>
        private readonly ReactiveProperty<float> _throwMultiplier = new ReactiveProperty<float>();
        public ReadOnlyReactiveProperty<float> ThrowMultiplier => _throwMultiplier;

        private PlayerInventory _playerInventory;
        private PlayerCharge _playerCharge;

        private IInputSystem _inputSystem;

        private ItemVisuals _itemView;
        /// <summary>
        /// Last current-slot index seen by OnInventoryCurrentSlotChanged, used to skip rebuilding
        /// the view when the index did not actually change.
        /// </summary>
        private int _slotIndex;
        /// <summary>
        /// Id of the item the view currently shows, compared in OnInventorySlotChanged to tell a
        /// state update from a replaced item.
        /// </summary>
        private int _itemId;

        /// <summary>
        /// True from a throw start on a non-empty slot until the throw is released or cancelled;
        /// Update only charges while it is set.
        /// </summary>
        private bool _couldThrow;

        public override void OnStartServer()
        {
            // The server resolves its components here so ServerThrowAll can use them when the
            // death event fires.
            _playerInventory = GetComponent<PlayerInventory>();
            _playerCharge = GetComponent<PlayerCharge>();
            _playerCharge.ServerDead += ServerThrowAll;
        }

        public override void OnStopServer()
        {
            _playerCharge.ServerDead -= ServerThrowAll;
        }

        private void Start()
        {
            // Every instance resolves the inventory, but only the local player goes on to
            // subscribe to input and inventory events.
            _playerInventory = GetComponent<PlayerInventory>();

            if (!isLocalPlayer)
                return;

            _inputSystem = ServiceLocator.G.Get<IInputSystem>();
            _playerItemUsage.UsageStateChanged += OnUsageStateChanged;
            _playerInventory.SlotChanged += OnInventorySlotChanged;
            _playerInventory.CurrentSlotChanged += OnInventoryCurrentSlotChanged;
            _inputSystem.PlayerChangeCurrentSlotPerformed += _playerInventory.CmdChangeCurrentSlot;
            _inputSystem.PlayerThrowStarted += StartThrow;
            _inputSystem.PlayerThrowFinished += ThrowItem;
            _inputSystem.PlayerBackPerformed += CancelThrow;

            // The inventory may have been restored before this subscribed, so the held slot is shown now.
            AnimateSlot(_playerInventory.Slots[_playerInventory.CurrentSlotIndex]);
        }
        
        private void StartThrow()
        {
            // Reset before the empty check so a press on an empty slot still shows zero charge.
            _throwMultiplier.Value = 0f;

            if (_playerInventory.Slots[_playerInventory.CurrentSlotIndex].IsEmpty)
                return;

            _couldThrow = true;

            _clientHandsAnimator.CrossFade(_aimAnimation, 0.25f);
            _playerVisualHandsView.CmdSetAiming(true);
        }

        private void Update()
        {
            if(!isLocalPlayer)
                return;
            
            if (_couldThrow)
            {
                // With _throwForceTime at 2 and 60 frames per second, each frame adds about
                // 0.0083, so the charge reaches 1 after two seconds and then stays clamped.
                _throwMultiplier.Value = Mathf.Clamp(
                    _throwMultiplier.Value + Time.deltaTime / _throwForceTime, 0f, 1f);
            }
            else
            {
                _throwMultiplier.Value = 0f;
            }
        }

        private void ThrowItem()
        {
            if(!_couldThrow)
                return;
            
            // The client sends its throw point and charge; the server replaces the position with
            // its own throw point and sanitizes the rest.
            CmdThrowItem(_throwItemPoint.position, _throwItemPoint.rotation, _throwMultiplier.Value);

            // Resets the charge and returns the hands to idle once the command is sent.
            CancelThrow();
        }

        private void CancelThrow()
        {
            _couldThrow = false;

            _throwMultiplier.Value = 0f;
            
            _clientHandsAnimator.CrossFade(_idleAnimation, 0.4f);
            _playerVisualHandsView.CmdSetAiming(false);
        }

        [Command]
        private void CmdThrowItem(Vector3 position, Quaternion rotation, float forceMultiplier)
        {
            // The item comes from the server's own current slot, not from anything the client
            // sends.
            var slot = _playerInventory.Slots[_playerInventory.CurrentSlotIndex];
            var itemData = _itemsDatabase.Items.FirstOrDefault(i => i.Id == slot.Id);

            if (itemData == null || itemData.WorldItemPrefab == null)
                return;

            // Mathf.Clamp01 lets NaN through because both of its comparisons are false, so NaN is
            // turned into zero first.
            if (float.IsNaN(forceMultiplier))
                forceMultiplier = 0f;

            forceMultiplier = Mathf.Clamp01(forceMultiplier);
            position = _throwItemPoint.position;
            rotation = Quaternion.Normalize(rotation);

            var newWorldItem = Instantiate(itemData.WorldItemPrefab, position, rotation);
            newWorldItem.Initialize(slot.State);

            (NetworkManager.singleton as GameNetworkManager).MoveObjectToScene(newWorldItem.netIdentity, 
                gameObject.scene.name);
            NetworkServer.Spawn(newWorldItem.gameObject);

            // The impulse scales linearly; a _throwForce of 10 and a charge of 0.5 give 5.
            newWorldItem.Throw(_throwForce * forceMultiplier);

            // Removes the thrown item by id once it exists in the world.
            _playerInventory.RemoveItem(slot.Id);
        }

        [Server]
        private void ServerThrowAll(PlayerCharge charge)
        {
            var slots = _playerInventory.Slots;

            for (int index = 0; index < slots.Count; index++)
            {
                var slot = slots[index];
                var itemData = _itemsDatabase.Items.FirstOrDefault(i => i.Id == slot.Id);

                if (itemData == null || itemData.WorldItemPrefab == null)
                    continue;

                // Dropped items appear at the player's own position without any throw force.
                var newWorldItem = Instantiate(itemData.WorldItemPrefab, transform.position, transform.rotation);
                newWorldItem.Initialize(slot.State);

                (NetworkManager.singleton as GameNetworkManager).MoveObjectToScene(newWorldItem.netIdentity,
                    gameObject.scene.name);
                NetworkServer.Spawn(newWorldItem.gameObject);

                // Only slots that produced a world item are replaced; slots whose item has no
                // database entry or world prefab keep their contents.
                slots[index] = new ItemSlot();
            }

            // RemoveItem empties only the selected slot, so every dropped slot is emptied here.
            _playerInventory.Initialize(slots);
        }

        /// <summary>
        /// Reacts only to changes in the current slot. The same item id only refreshes the shown
        /// state. A different id cancels any throw and rebuilds the view, and a successfully shown
        /// item gets the pickup animation.
        /// </summary>
        private void OnInventorySlotChanged(int index, int itemId)
        {
            if(!isLocalPlayer)
                return;
            
            var slot = _playerInventory.Slots[index];

            if (_playerInventory.CurrentSlotIndex == index)
            {
                if (slot.Id == _itemId)
                {
                    _itemView?.UpdateData(slot.State);
                    return;
                }
                else
                {
                    CancelThrow();
                    
                    if (AnimateSlot(slot))
                    {
                        // Started without awaiting, so the pickup animation plays while the item
                        // is hidden.
                        ItemEnablingRoutine().Forget();
                        _clientHandsAnimator.Play(_pickUpAnimation, -1, 0f);
                    }
                }
            }
        }

        /// <summary>
        /// Any slot selection cancels a throw in progress, even when the index is unchanged.
        /// </summary>
        private void OnInventoryCurrentSlotChanged(int slotIndex)
        {
            var slot = _playerInventory.Slots[slotIndex];

            if (slotIndex != _slotIndex)
                AnimateSlot(slot);

            _slotIndex = slotIndex;

            CancelThrow();
        }

        private void OnUsageStateChanged(bool isUsing)
        {
            // _itemView is null when the slot is empty or its item has no first-person prefab.
            if(!isLocalPlayer || _itemView == null)
                return;
            
            _itemView.OnUseAction(isUsing);
        }

        private async UniTask ItemEnablingRoutine()
        {
            _itemAnchor.gameObject.SetActive(false);
            // The false argument keeps time scale applied, so the 300 ms hide stretches or shrinks
            // with Time.timeScale.
            await UniTask.Delay(300, false, PlayerLoopTiming.Update);
            _itemAnchor.gameObject.SetActive(true);
        }

        /// <summary>
        /// Returns true only when the item id is found in the database, even if its first-person
        /// prefab is missing. _itemId is recorded first, so empty and unknown ids also update it.
        /// </summary>
        private bool AnimateSlot(ItemSlot slot)
        {
            bool result = false;

            _itemId = slot.Id;

            if (_itemView != null)
            {
                Destroy(_itemView.gameObject);
                _itemView = null;
            }

            if (slot.IsEmpty)
            {
                this.Log("Slot is empty");
                _clientHandsAnimator.runtimeAnimatorController = _defaultHandsAnimator;
                // Updating with zero time applies the swapped controller in the same frame.
                _clientHandsAnimator.Update(0f);
                return false;
            }

            var itemData = _itemsDatabase.Items.FirstOrDefault(i => i.Id == slot.Id);

            if (itemData != null)
            {
                var itemPrefab = itemData.FppPrefab;

                if (itemPrefab != null)
                {
                    _itemView = Instantiate(itemPrefab, _itemAnchor);
                    _itemView.UpdateData(slot.State);
                    // Copies the anchor's layer to the whole spawned hierarchy.
                    SetLayerRecursive(_itemView.gameObject, _itemAnchor.gameObject.layer);
                    // Matches the new model to the current usage state, so an item switched in
                    // mid-use shows it at once.
                    _itemView.OnUseAction(_playerItemUsage.IsUsingVfxActive);
                }
                else
                    this.LogWarning($"Item's(id: {slot.Id}) prefab is null");

                _clientHandsAnimator.runtimeAnimatorController = itemData.FppAnimatorController;
                _clientHandsAnimator.Play(_openAnimation, -1, 0f);
                _clientHandsAnimator.Update(0f);

                result = true;
            }
            else
                this.LogWarning($"Item with id: {slot.Id} not found in database");

            // Logged even when the database lookup failed.
            this.Log($"Added item with id: {slot.Id}");

            return result;
        }

        private void OnDestroy()
        {
            // A null input system means Start never subscribed, so there is nothing to remove.
            if (!isLocalPlayer || _inputSystem == null)
                return;
            
            _playerItemUsage.UsageStateChanged -= OnUsageStateChanged;
            _playerInventory.SlotChanged -= OnInventorySlotChanged;
            _playerInventory.CurrentSlotChanged -= OnInventoryCurrentSlotChanged;
            _inputSystem.PlayerChangeCurrentSlotPerformed -= _playerInventory.CmdChangeCurrentSlot;
            _inputSystem.PlayerThrowStarted -= StartThrow;
            _inputSystem.PlayerThrowFinished -= ThrowItem;
            _inputSystem.PlayerBackPerformed -= CancelThrow;
        }
        
        /// <summary>
        /// Applies the layer depth-first to the object and each of its descendants.
        /// </summary>
        private void SetLayerRecursive(GameObject obj, int newLayer)
        {
            obj.layer = newLayer;

            foreach (Transform child in obj.transform)
                SetLayerRecursive(child.gameObject, newLayer);
        }
    }
}
