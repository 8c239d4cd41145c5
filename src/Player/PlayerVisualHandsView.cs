/*
 * Shows the item held in a player's hands on every client. The owner's inventory events go through
 * server commands to client RPCs. Each client then replaces the spawned item model and swaps the
 * hands animator controller to match the current slot. Clients also apply the current slot when
 * they start, so players who join late see it. Aiming is a SyncVar written on the server, whose
 * hook cross-fades between aim and idle, and item-use events are forwarded to the spawned model.
 */
using System.Linq;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Player.Inventory;
using Game.Infrastructure.Utils;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player
{
    public class PlayerVisualHandsView : NetworkBehaviour
    {
        // basic animator setup
        [SerializeField] private Animator _animator;
        [SerializeField] private RuntimeAnimatorController _defaultAnimatorController;

        [SerializeField] private Transform _itemAnchor;

        [SerializeField] private ItemsDatabase _itemsDatabase;
        [SerializeField] private PlayerItemUsage _playerItemUsage;
        
        /// <summary>
        /// Taken from the same GameObject in Awake, so it is ready before the start callbacks read
        /// its slots.
        /// </summary>
        private PlayerInventory _playerInventory;

        /// <summary>
        /// The model currently spawned under the item anchor, or null when the slot is empty or no
        /// model could be spawned; AnimateSlot destroys it before each replacement.
        /// </summary>
        private ItemVisuals _itemVisuals;

        /// <summary>
        /// State hashes are computed once so the Play and CrossFade calls below need no string
        /// lookups.
        /// </summary>
        private readonly int _pickUpAnimation = Animator.StringToHash("PickUp");
        private readonly int _idleAnimation = Animator.StringToHash("Idle");
        private readonly int _openAnimation = Animator.StringToHash("Open");
        private readonly int _aimAnimation = Animator.StringToHash("StartAim");

        /// <summary>
        /// Written only by CmdSetAiming on the server; Mirror runs the hook on clients when the
        /// value changes.
        /// </summary>
        [SyncVar(hook = nameof(OnAimingStateChanged))]
        private bool _isAiming;

        private void Awake()
        {
            _playerInventory = GetComponent<PlayerInventory>();
        }

        public override void OnStartClient()
        {
            // Builds the initial visuals from the synchronised inventory, since RPCs sent before
            // this client joined do not reach it.
            ItemSlot slot = _playerInventory.Slots[_playerInventory.CurrentSlotIndex];
            
            AnimateSlot(_playerInventory.CurrentSlotIndex, slot.Id, slot.State);
            
            _playerItemUsage.UsageStateChanged += OnUsageStateChanged;
        
            // A player who is already aiming at spawn is put straight into the aim state at time
            // zero instead of cross-fading.
            if (_isAiming)
            {
                _animator.Play(_aimAnimation, -1, 0f);
            }
        }

        /// <summary>
        /// Only the owning client subscribes, so each inventory change is sent to the server once
        /// rather than by every client.
        /// </summary>
        public override void OnStartLocalPlayer()
        {
            _playerInventory.SlotChanged += CmdOnSlotChanged;
            _playerInventory.CurrentSlotChanged += OnCurrentSlotChanged;
        }

        public override void OnStopLocalPlayer()
        {
            // unsubscribe from the inventory changes
            _playerInventory.SlotChanged -= CmdOnSlotChanged;
            _playerInventory.CurrentSlotChanged -= OnCurrentSlotChanged;
        }

        [Command]
        private void CmdOnSlotChanged(int index, int itemId)
        {
            // Ignores the index and item id it receives and re-sends the server's current slot, so
            // a change to a slot that is not held still re-spawns the held model.
            ItemSlot slot = _playerInventory.Slots[_playerInventory.CurrentSlotIndex];
            
            RpcAnimateSlot(_playerInventory.CurrentSlotIndex, slot.Id, slot.State);
        }

        /// <summary>
        /// The same relay for switching slots; the new index argument is unused because the server
        /// reads CurrentSlotIndex itself.
        /// </summary>
        [Command]
        private void OnCurrentSlotChanged(int _)
        {
            ItemSlot slot = _playerInventory.Slots[_playerInventory.CurrentSlotIndex];
            
            RpcAnimateSlot(_playerInventory.CurrentSlotIndex, slot.Id, slot.State);
        }

        [ClientRpc]
        private void RpcAnimateSlot(int index, int itemId, byte[] state)
        {
            AnimateSlot(index, itemId, state);
        }

        /// <summary>
        /// The index is unused; only the item id and its state bytes decide what is shown.
        /// </summary>
        private void AnimateSlot(int _, int itemId, byte[] state)
        {
            // if we already spawned an instance - destroy it
            if (_itemVisuals != null)
            {
                Destroy(_itemVisuals.gameObject);
                _itemVisuals = null;
            }

            // the item we have to spawn is None - just use default animator and quit
            if (itemId == 0)
            {
                _animator.runtimeAnimatorController = _defaultAnimatorController;

                if (_animator.gameObject.activeInHierarchy)
                {
                    // Forces an immediate evaluation so the hands leave the old item's pose this
                    // frame rather than on the next animator tick.
                    _animator.Update(0f);
                }

                return;
            }

            // find the item in the database
            ItemData item = _itemsDatabase.Items.FirstOrDefault(i => i.Id == itemId);

            // ensure the found item and its data are valid
            if (item == null || item.TppPrefab == null || item.TppAnimatorController == null)
            {
                // After this return the hands have no model and keep the previous animator
                // controller, because the old model was already destroyed above.
                this.LogError($"Item list error with item_id: {itemId}");
                return;
            }

            // instantiate the model to hands
            _itemVisuals = Instantiate(item.TppPrefab, _itemAnchor);
            _itemVisuals.UpdateData(state);
            _animator.runtimeAnimatorController = item.TppAnimatorController;

            // if the animator controller is valid and hands are active - force start the animations
            if (_animator.gameObject.activeInHierarchy)
            {
                // Layer -1 plays the first state with that name in any layer; both states start
                // from normalized time 0, and Update(0f) applies them at once.
                _animator.Play(_pickUpAnimation, -1, 0f);
                _animator.Play(_openAnimation, -1, 0f);
                _animator.Update(0f);
            }

            // Matches the new model to the current usage effect, since any usage event before this
            // point fired while the model did not exist.
            _itemVisuals.OnUseAction(_playerItemUsage.IsUsingVfxActive);
        }

        [Command]
        public void CmdSetAiming(bool aiming)
        {
            // Clients send the request; setting the SyncVar here propagates it and triggers the
            // hook on clients.
            _isAiming = aiming;
        }

        private void OnAimingStateChanged(bool oldState, bool newState)
        {
            if (newState)
            {
                // CrossFade takes a normalized duration, so entering aim blends over 0.25 and
                // returning to idle over 0.4 of the transition length.
                _animator.CrossFade(_aimAnimation, 0.25f);
            }
            else
            {
                _animator.CrossFade(_idleAnimation, 0.4f);
            }
        }

        private void OnUsageStateChanged(bool isUsing)
        {
            // Usage events can arrive while the slot is empty, so a missing model is skipped.
            if (_itemVisuals != null)
            {
                _itemVisuals.OnUseAction(isUsing);
            }
        }

        public override void OnStopClient()
        {
            base.OnStopClient();
            
            // Pairs with the subscription made in OnStartClient.
            _playerItemUsage.UsageStateChanged -= OnUsageStateChanged;
        }
    }
}
