/*
 * Lets the local player aim at interactable objects and trigger them, either on press or after
 * holding the interact input for the object's hold time. Each frame Update raycasts from the
 * camera, publishes the target's hint and passes the target to ProcessInteractable.
 * ProcessInteractable counts the hold and publishes progress for display. Press and release events
 * only set or clear the holding flag. The interaction itself is sent as a command carrying the
 * target's network identity and the interactable's index under it. The server resolves that index
 * again, checks range, calls Interact and raises Interacted on the server.
 */
using System;
using R3;
using Game.Infrastructure.Core.Input;
using Game.Infrastructure.Core.Interactions;
using Game.Infrastructure.Injection;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Interactions
{
    public class PlayerInteractions : NetworkBehaviour
    {
        [Header("Settings")]
        [SerializeField] private Transform _playerCamera;
        [SerializeField] private LayerMask _interactMask;
        [SerializeField] private float _interactRange = 3f;

        /// <summary>
        /// Cleared by SetEnabled(false). While it is false, Update skips all targeting, so the hint
        /// and progress stay at their reset values.
        /// </summary>
        private bool _enabled = true;
        private bool _isHoldingInteract;
        private float _currentHoldTime;
        private IInputSystem _inputSystem;
        private Inventory.PlayerInventory _playerInventory;
        /// <summary>
        /// The object aimed at last frame. When the aim moves to another interactable, the hold
        /// restarts from zero.
        /// </summary>
        private IInteractable _targetInteractable;

        public event Action Interacted;

        private readonly ReactiveProperty<float> _holdProgress = new();
        public ReadOnlyReactiveProperty<float> HoldProgress => _holdProgress;

        private readonly ReactiveProperty<string> _currentHint = new();
        public ReadOnlyReactiveProperty<string> CurrentHint => _currentHint;

        private void Start()
        {
            // Only the owning client reads input, so remote copies never resolve the inventory or
            // subscribe.
            if (!isLocalPlayer) return;
            _playerInventory = GetComponent<Inventory.PlayerInventory>();
            _inputSystem = ServiceLocator.G.Get<IInputSystem>();
            _inputSystem.PlayerInteractStarted += OnInteractStarted;
            _inputSystem.PlayerInteractCanceled += OnInteractCanceled;
        }

        private void OnInteractStarted()
        {
            _isHoldingInteract = true;
        }

        private void OnInteractCanceled()
        {
            _isHoldingInteract = false;
            ResetHold();
        }

        public void SetEnabled(bool enabled)
        {
            _enabled = enabled;
            if (!enabled)
            {
                ResetHold();
            }
        }

        private void Update()
        {
            if (!isLocalPlayer || !_enabled) return;

            var scene = gameObject.scene.GetPhysicsScene();

            if (scene.Raycast(_playerCamera.position, _playerCamera.forward, out var hit, _interactRange, _interactMask))
            {
                var interactable = hit.collider.GetComponentInParent<IInteractable>();

                if (interactable != null)
                {
                    // An object that reports itself unusable is only offered while the selected
                    // inventory slot is empty. Holding an item blanks the hint and progress
                    // instead.
                    if (!interactable.IsUsable)
                    {
                        if (!_playerInventory.Slots[_playerInventory.CurrentSlotIndex].IsEmpty)
                        {
                            ResetHold();
                            return;
                        }
                    }

                    if (_targetInteractable != interactable)
                    {
                        ResetHold();
                        _targetInteractable = interactable;
                    }

                    _currentHint.Value = interactable.GetHint();

                    ProcessInteractable(interactable);
                    return;
                }
            }

            // Reached when the ray misses the mask or hits a collider with no interactable parent,
            // so the hint clears when the player looks away.
            ResetHold();
        }

        private void ProcessInteractable(IInteractable interactable)
        {
            if (!_isHoldingInteract)
                return;

            // The identity may sit on the object itself or on a parent. Without one there is
            // nothing the server can address, and the hold is not counted.
            if (!interactable.GameObject.TryGetComponent(out NetworkIdentity targetIdentity))
            {
                targetIdentity = interactable.GameObject.GetComponentInParent<NetworkIdentity>();
            }
            
            if (targetIdentity == null) 
                return;

            // Which of the identity's interactables is aimed at, so the server takes that one.
            int index = Array.IndexOf(targetIdentity.GetComponentsInChildren<IInteractable>(), interactable);

            // A hold time of zero or less fires on the first frame the button is held. Clearing
            // the flag means another press is needed to fire again.
            if (interactable.HoldTime <= 0f)
            {
                CmdInteract(targetIdentity, index);
                _isHoldingInteract = false; 
                return;
            }

            // Example: HoldTime 2 with 0.5 s frames gives progress 0.25, 0.5, 0.75, then 1, and
            // the command goes out on the fourth frame.
            _currentHoldTime += Time.deltaTime;
            _holdProgress.Value = _currentHoldTime / interactable.HoldTime;

            if (_currentHoldTime >= interactable.HoldTime)
            {
                CmdInteract(targetIdentity, index);
                ResetHold();
                // Cleared after ResetHold so that a button still held down does not start counting
                // toward a second interaction.
                _isHoldingInteract = false;
            }
        }

        private void ResetHold()
        {
            _currentHint.Value = "";
            _currentHoldTime = 0f;
            _holdProgress.Value = 0f;
            _targetInteractable = null;
        }

        [Command]
        private void CmdInteract(NetworkIdentity targetIdentity, int index)
        {
            if (IsValidInteraction(targetIdentity, index))
            {
                // The index was validated just above. The server indexes its own list of children,
                // so this relies on the same component order as the client.
                var interactable = targetIdentity.GetComponentsInChildren<IInteractable>()[index];
                interactable.Interact(GetComponent<SteamPlayer>());
                Interacted?.Invoke();
            }
        }

        [Server]
        private bool IsValidInteraction(NetworkIdentity targetIdentity, int index)
        {
            // Rejects a missing identity and an index of -1, which is what IndexOf on the client
            // yields when the interactable was not in its list.
            if (targetIdentity == null) return false;

            var interactables = targetIdentity.GetComponentsInChildren<IInteractable>();
            if (index < 0 || index >= interactables.Length) return false;

            var interactable = interactables[index];

            // Measures from the camera to the interactable's own position with one unit of slack,
            // so with a range of 3 anything within 4 units is accepted.
            var dist = Vector3.Distance(_playerCamera.position, interactable.GameObject.transform.position);
            return dist <= _interactRange + 1f;
        }

        private void OnDestroy()
        {
            // _inputSystem is only set on the local player, so this mirrors the subscription done
            // in Start.
            if (!isLocalPlayer || _inputSystem == null) return;
            _inputSystem.PlayerInteractStarted -= OnInteractStarted;
            _inputSystem.PlayerInteractCanceled -= OnInteractCanceled;
        }
    }
}
