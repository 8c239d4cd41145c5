/*
 * Drives use of the held item on the local client and mirrors that use on the server through
 * commands. Each frame the client raycasts for a target, checks that the item's receiver and use
 * actions accept it, shows a hint and counts hold time. On press it sends a start command, then
 * update commands while the use runs, then either a complete or a cancel. The server rereads the
 * selected slot, repeats the target, action and range checks, and calls StartUse, UpdateUse,
 * CompleteUse or StopUse on the actions. A synced flag carries the using state to clients, which
 * raise UsageStateChanged.
 */
using System;
using System.Linq;
using R3;
using Game.Infrastructure.Core.Input;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Interactions.World.Actions;
using Game.Infrastructure.Core.Items;
using Game.Infrastructure.Core.Player.Interactions;
using Game.Infrastructure.Injection;
using JetBrains.Annotations;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Inventory
{
    public class PlayerItemUsage : NetworkBehaviour
    {
        [SerializeField] private ItemsDatabase _itemsDatabase;
        [SerializeField] private Transform _playerCamera;
        [SerializeField] private LayerMask _useMask;
        [SerializeField] private float _useRange = 3f;
        [SerializeField] private PlayerInteractions _playerInteractions;

        private bool _enabled = true;
        private PlayerInventory _inventory;
        private IInputSystem _inputSystem;
        /// <summary>
        /// Set on the client by UpdateCurrentItemData and on the server by CmdStartUseItem. The
        /// server clears it again on cancel.
        /// </summary>
        private ItemData _currentItemData;
        private ItemSlot _currentSlot;
        private SteamPlayer _steamPlayer;

        private bool _isUsing;
        private float _currentHoldTime;
        /// <summary>
        /// The object the use was started on. Items that need a target cancel when the aim leaves
        /// it.
        /// </summary>
        private NetworkBehaviour _currentHoldTarget;
        // Server side: when the current use started, or -1 while none is active.
        private float _useStartTime = -1f;

        private readonly ReactiveProperty<float> _useHoldProgress = new();
        public ReadOnlyReactiveProperty<float> UseHoldProgress => _useHoldProgress;

        private readonly ReactiveProperty<string> _currentUseHint = new();
        public ReadOnlyReactiveProperty<string> CurrentUseHint => _currentUseHint;

        /// <summary>
        /// Written only through CmdSetUsingVfx on the server and synced to clients, where the hook
        /// passes the change on.
        /// </summary>
        [SyncVar(hook = nameof(OnIsUsingVfxChanged))]
        private bool _isUsingVfxActive;
        public bool IsUsingVfxActive => _isUsingVfxActive;

        public event Action<bool> UsageStateChanged;

        public void SetEnabled(bool enabled)
        {
            _enabled = enabled;
            if (!enabled)
            {
                ResetHold();
            }
        }

        private void Start()
        {
            // The inventory and steam player are needed on the server too, because commands run
            // there. Only the input subscription is limited to the local player.
            _inventory = GetComponent<PlayerInventory>();
            _inputSystem = ServiceLocator.G.Get<IInputSystem>();
            _steamPlayer = GetComponent<SteamPlayer>();

            if (!isLocalPlayer) return;

            _inputSystem.PlayerUseStarted += OnUseStarted;
            _inputSystem.PlayerUseCanceled += OnUseCanceled;
        }

        [CanBeNull]
        private IItemReceiver GetValidReceiver(NetworkBehaviour target)
        {
            // Returns the receiver only when it accepts the current item. A target without one, or
            // one that refuses the item, yields null.
            if (target == null || _currentItemData == null) return null;

            var receiver = target.GetComponent<IItemReceiver>();
            if (receiver != null && receiver.CanUseItem(_currentItemData))
            {
                return receiver;
            }

            return null;
        }

        private bool IsValidTarget(NetworkBehaviour target, IItemReceiver validReceiver)
        {
            if (_currentItemData == null) return false;
            // Items that don't need a target pass with any aim, including none. Other items need
            // an accepting receiver.
            if (!_currentItemData.RequiresTarget) return true;
            return validReceiver != null;
        }

        private bool IsItemStateValid(NetworkBehaviour target)
        {
            // Passes when at least one use action accepts this player and target. An item with no
            // action list can never be used.
            if (_currentItemData == null || _currentItemData.UseActions == null) return false;
            
            foreach (var action in _currentItemData.UseActions)
            {
                if (action.CanUse(_steamPlayer, target))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A receiver's hold time overrides the item's own. A positive value means a timed hold and
        /// zero completes at once. A negative value keeps the use running with updates until
        /// release or until the use becomes invalid.
        /// </summary>
        private float GetCurrentTargetHoldTime(IItemReceiver receiver)
        {
            if (_currentItemData == null) return 0f;
            if (receiver != null)
            {
                return receiver.GetUseHoldTime(_currentItemData);
            }
            return _currentItemData.UseHoldTime;
        }

        private void OnUseStarted()
        {
            // Repeats the checks Update uses for the hint, so pressing with no valid target does
            // nothing and sends no command.
            if (!_enabled || _currentItemData == null) return;

            var target = FindActionObject();
            var validReceiver = GetValidReceiver(target);
            
            if (!IsValidTarget(target, validReceiver) || !IsItemStateValid(target))
            {
                return;
            }

            _isUsing = true;
            _currentHoldTarget = target;
            CmdStartUseItem(target);
            CmdSetUsingVfx(true);

            float holdTime = GetCurrentTargetHoldTime(validReceiver);

            // Timed and open-ended uses stay active with _isUsing set, and Update carries them on
            // from here. Only a zero hold time completes within this press.
            if (holdTime > 0f) return;

            if (holdTime < 0f) return;

            CmdCompleteUseItem(target);
            ResetHold();
            _isUsing = false;
            _currentHoldTarget = null;
            CmdSetUsingVfx(false);
        }

        private void OnUseCanceled()
        {
            if (!enabled) return;
            if (!_isUsing) return;

            _isUsing = false;
            ResetHold();
            // Uses the stored target rather than the current aim, so the server stops the same
            // object it started on.
            CmdCancelUseItem(_currentHoldTarget);
            _currentHoldTarget = null;
            CmdSetUsingVfx(false);
        }

        private void ResetHold()
        {
            _currentHoldTime = 0f;
            _useHoldProgress.Value = 0f;
        }

        [CanBeNull]
        private NetworkBehaviour FindActionObject()
        {
            var scene = gameObject.scene.GetPhysicsScene();

            if (!scene.Raycast(_playerCamera.position, _playerCamera.forward, out var hit, _useRange, _useMask))
                return null;

            // Takes the first network behaviour on the hit collider, otherwise on its parents.
            // Returns null when nothing is hit within range.
            var target = hit.collider.GetComponent<NetworkBehaviour>();
            if (target == null)
            {
                target = hit.collider.GetComponentInParent<NetworkBehaviour>();
            }
            return target;
        }

        [ClientCallback]
        private void Update()
        {
            if (!NetworkClient.active) return;
            if (!isLocalPlayer || !_enabled) return;

            UpdateCurrentItemData();
            var target = FindActionObject();
            var validReceiver = GetValidReceiver(target);
            
            bool isValidTarget = IsValidTarget(target, validReceiver);
            bool isItemStateValid = IsItemStateValid(target);
            // Interaction hints take priority: while PlayerInteractions shows one, the use hint is
            // blank even though the item could be used.
            bool isInteractionHintActive = _playerInteractions != null && !string.IsNullOrEmpty(_playerInteractions.CurrentHint.CurrentValue);

            var hint = string.Empty;
            if (_currentItemData != null && isValidTarget && isItemStateValid && !isInteractionHintActive)
            {
                if (validReceiver != null)
                {
                    hint = validReceiver.GetUseHint(_currentItemData);
                }
                else
                {
                    hint = _currentItemData.UseHint;
                }
            }
            _currentUseHint.Value = hint;
            
            if (!_isUsing || _currentItemData == null) return;

            // Aiming elsewhere only cancels items that need a target. Targetless items keep going.
            bool targetChanged = _currentItemData.RequiresTarget && target != _currentHoldTarget;

            if (!isValidTarget || !isItemStateValid || targetChanged)
            {
                _isUsing = false;
                ResetHold();
                if (_currentHoldTarget != null)
                {
                    CmdCancelUseItem(_currentHoldTarget);
                    _currentHoldTarget = null;
                }
                CmdSetUsingVfx(false);
                return;
            }

            // Example: a hold time of 1.5 with 0.5 s frames gives progress 0.33, then 0.67, then
            // 1.0. The third frame sends the complete command instead of an update.
            float holdTime = GetCurrentTargetHoldTime(validReceiver);

            if (holdTime > 0f)
            {
                _currentHoldTime += Time.deltaTime;
                _useHoldProgress.Value = _currentHoldTime / holdTime;

                if (_currentHoldTime >= holdTime)
                {
                    CmdCompleteUseItem(_currentHoldTarget);
                    ResetHold();
                    _isUsing = false;
                    _currentHoldTarget = null;
                    CmdSetUsingVfx(false);
                }
                else
                {
                    CmdUpdateUseItem(_currentHoldTarget);
                }
            }
            else if (holdTime < 0f)
            {
                CmdUpdateUseItem(_currentHoldTarget);
            }
            else
            {
                // With a zero hold time, the current aim is sent rather than the stored target.
                CmdUpdateUseItem(target);
            }
        }

        private void UpdateCurrentItemData()
        {
            // With no slots, the last item data is kept. An empty selected slot clears it, and the
            // database is only searched when the slot's id changes. An id missing from the
            // database leaves null, which blocks use.
            if (_inventory.Slots.Count == 0) return;

            var currentSlot = _inventory.Slots[_inventory.CurrentSlotIndex];
            if (currentSlot.IsEmpty)
            {
                _currentItemData = null;
                return;
            }

            if (_currentItemData == null || _currentItemData.Id != currentSlot.Id)
            {
                _currentItemData = _itemsDatabase.Items.FirstOrDefault(p => p.Id == currentSlot.Id);
            }
        }

        [Command]
        private void CmdStartUseItem(NetworkBehaviour targetComponent)
        {
            // The server looks up the item from its own view of the selected slot, then repeats
            // the client's checks and adds a range check. If a check fails, no start time is
            // recorded, so a later complete is ignored.
            var slot = _inventory.Slots[_inventory.CurrentSlotIndex];
            _currentSlot = slot;
            _currentItemData = _itemsDatabase.Items.FirstOrDefault(p => p.Id == slot.Id);

            var validReceiver = GetValidReceiver(targetComponent);
            
            if (!IsValidTarget(targetComponent, validReceiver) || !IsItemStateValid(targetComponent) || !IsInUseRange(targetComponent))
            {
                return;
            }

            _useStartTime = Time.time;

            if (_currentItemData?.UseActions != null)
            {
                foreach (var action in _currentItemData.UseActions)
                {
                    if (action.CanUse(_steamPlayer, targetComponent))
                    {
                        action.StartUse(_steamPlayer, targetComponent);
                    }
                }
            }
        }

        [Server]
        private bool IsInUseRange(NetworkBehaviour target)
        {
            // A null target counts as in range so that targetless items pass. Otherwise any
            // collider's bounds within range plus one unit count, so with a range of 3 a bounds
            // point 4 units from the camera passes.
            if (target == null) return true;

            var origin = _playerCamera.position;
            var maxDistance = _useRange + 1f;
            foreach (var col in target.GetComponentsInChildren<Collider>())
            {
                if (Vector3.Distance(origin, col.bounds.ClosestPoint(origin)) <= maxDistance) return true;
            }

            return Vector3.Distance(origin, target.transform.position) <= maxDistance;
        }

        [Command]
        private void CmdUpdateUseItem(NetworkBehaviour targetComponent)
        {
            var currentSlot = _inventory.Slots[_inventory.CurrentSlotIndex];
            // A changed slot stops the running use, yet the range check and the update loop below
            // still run.
            if (_currentItemData != null && (_currentItemData.Id != currentSlot.Id))
            {
                ServerCancelUseItem(targetComponent);
            }

            if (!IsInUseRange(targetComponent))
            {
                ServerCancelUseItem(targetComponent);
                return;
            }

            if (_currentItemData?.UseActions != null)
            {
                foreach (var action in _currentItemData.UseActions)
                {
                    if (action.CanUse(_steamPlayer, targetComponent))
                    {
                        action.UpdateUse(_steamPlayer, targetComponent);
                    }
                }
            }
        }

        [Command]
        private void CmdCancelUseItem(NetworkBehaviour targetComponent)
        {
            ServerCancelUseItem(targetComponent);
        }

        [Server]
        private void ServerCancelUseItem(NetworkBehaviour targetComponent)
        {
            // Stops every action, not only those whose CanUse passes, then forgets the item so the
            // next start reads the slot again.
            _currentItemData?.UseActions?.ForEach(action => action.StopUse(_steamPlayer, targetComponent));
            _currentItemData = null;
            _useStartTime = -1f;
        }

        [Command]
        private void CmdCompleteUseItem(NetworkBehaviour targetComponent)
        {
            // Ignores a complete for an item other than the one started, or one sent from out of
            // range, and stops the use instead.
            var currentSlot = _inventory.Slots[_inventory.CurrentSlotIndex];
            if (_currentItemData != null && _currentItemData.Id != currentSlot.Id)
            {
                ServerCancelUseItem(targetComponent);
                return;
            }

            if (!IsInUseRange(targetComponent))
            {
                ServerCancelUseItem(targetComponent);
                return;
            }

            // Completes once per started use, when its hold time has passed on the server too; one
            // frame is allowed, as the client also counts the frame its use started in.
            float holdTime = GetCurrentTargetHoldTime(GetValidReceiver(targetComponent));
            if (_useStartTime < 0f || Time.time - _useStartTime < holdTime - Time.deltaTime) return;
            // Clearing the start time makes a repeated complete for the same use return early.
            // Example: a hold time of 2 with 0.02 s server frames accepts a complete once 1.98 s
            // have passed since CmdStartUseItem.
            _useStartTime = -1f;

            if (_currentItemData?.UseActions != null)
            {
                foreach (var action in _currentItemData.UseActions)
                {
                    if (action.CanUse(_steamPlayer, targetComponent))
                    {
                        action.CompleteUse(_steamPlayer, targetComponent);
                    }
                }
            }
        }

        [Command]
        private void CmdSetUsingVfx(bool active)
        {
            _isUsingVfxActive = active;
        }

        /// <summary>
        /// Called by Mirror when the synced flag changes, so listeners on a client's copy of this
        /// player learn when a use starts or stops.
        /// </summary>
        private void OnIsUsingVfxChanged(bool oldVal, bool newVal)
        {
            UsageStateChanged?.Invoke(newVal);
        }

        public override void OnStopServer()
        {
            base.OnStopServer();
            // A use with a known target is cancelled normally. Otherwise any item data still held
            // gets StopUse with a null target so its actions end.
            if (_isUsing && _currentHoldTarget != null)
            {
                ServerCancelUseItem(_currentHoldTarget);
            }
            else if (_currentItemData != null)
            {
                _currentItemData.UseActions?.ForEach(action => action.StopUse(_steamPlayer, null));
            }
        }

        private void OnDestroy()
        {
            // Start subscribes only on the local player, after resolving _inventory, so a null
            // inventory means there is nothing to remove.
            if (!isLocalPlayer || _inventory == null) return;
            _inputSystem.PlayerUseStarted -= OnUseStarted;
            _inputSystem.PlayerUseCanceled -= OnUseCanceled;
        }
    }
}
