/*
 * Turns the generated input action asset into plain C# events and switches between a UI mode and a
 * gameplay mode. The constructor enables the actions and wires each action phase to one event, so
 * subscribers never touch the asset directly. SwitchToUI and SwitchToGameplay both disable the UI
 * and Player maps, enable one of them, set the cursor, and then raise a notice event. The Hotbar
 * and Voice maps are left as the constructor set them.
 */
using System;
using Game.Infrastructure.Injection.ServiceLocator;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Game.Infrastructure.Core.Input
{
    public class InputSystem : IInputSystem, IService
    {
        public event Action PlayerPausePerformed;
        public event Action PlayerInteractStarted;
        public event Action PlayerInteractCanceled;
        public event Action PlayerUseStarted;
        public event Action PlayerUseCanceled;
        public event Action PlayerJumpPerformed;
        public event Action PlayerRunStarted;
        public event Action PlayerRunFinished;
        public event Action PlayerCrouchStarted;
        public event Action PlayerCrouchFinished;
        public event Action PlayerThrowStarted;
        public event Action PlayerThrowFinished;
        public event Action PlayerBackPerformed;
        public event Action PlayerSpecNextPlayerPerformed;
        public event Action PlayerSpecPrevPlayerPerformed;
        public event Action<int> PlayerChangeCurrentSlotPerformed;

        public event Action UIBackPerformed;

        public event Action VoiceTalkPerformed;
        public event Action VoiceTalkFinished;

        public event Action SwitchedToUI;
        public event Action SwitchedToGameplay;

        /// <summary>
        /// Owned by this service for its whole life; every event and property below reads from it.
        /// </summary>
        private readonly PlayerInputActions _actions;
        /// <summary>
        /// Read fresh on each access, so callers poll it each frame instead of waiting for an
        /// event.
        /// </summary>
        public Vector2 MoveDirection => _actions.Player.Move.ReadValue<Vector2>();

        /// <summary>
        /// True while Attack is in its Started or Performed phase, so callers can check a held use
        /// without tracking the start and cancel events themselves.
        /// </summary>
        public bool UsePerforming => _actions.Player.Attack.inProgress;

        public InputSystem()
        {
            _actions = new PlayerInputActions();
            _actions.Enable();
            _actions.Voice.Enable();

            _actions.Player.Pause.performed += _ => PlayerPausePerformed?.Invoke();

            _actions.Player.Jump.performed += _ => PlayerJumpPerformed?.Invoke();

            _actions.Player.Sprint.performed += _ => PlayerRunStarted?.Invoke();
            _actions.Player.Sprint.canceled += _ => PlayerRunFinished?.Invoke();

            _actions.Player.Crouch.performed += _ => PlayerCrouchStarted?.Invoke();
            _actions.Player.Crouch.canceled += _ => PlayerCrouchFinished?.Invoke();

            // Interact signals on started rather than performed, so listeners hear about the press
            // as soon as it begins; canceled marks the release or abort.
            _actions.Player.Interact.started += _ => PlayerInteractStarted?.Invoke();
            _actions.Player.Interact.canceled += _ => PlayerInteractCanceled?.Invoke();

            _actions.Player.Attack.performed += _ => PlayerUseStarted?.Invoke();
            _actions.Player.Attack.canceled += _ => PlayerUseCanceled?.Invoke();

            _actions.Player.Back.performed += _ => PlayerBackPerformed?.Invoke();

            _actions.Player.Throw.performed += _ => PlayerThrowStarted?.Invoke();
            _actions.Player.Throw.canceled += _ => PlayerThrowFinished?.Invoke();

            _actions.Player.SpecNextPlayer.performed += _ => PlayerSpecNextPlayerPerformed?.Invoke();
            _actions.Player.SpecPrevPlayer.performed += _ => PlayerSpecPrevPlayerPerformed?.Invoke();

            // Slot numbers are one-based in the action names but raised zero-based: Slot1 raises 0
            // and Slot4 raises 3.
            _actions.Hotbar.Slot1.performed += _ => PlayerChangeCurrentSlotPerformed?.Invoke(0); 
            _actions.Hotbar.Slot2.performed += _ => PlayerChangeCurrentSlotPerformed?.Invoke(1); 
            _actions.Hotbar.Slot3.performed += _ => PlayerChangeCurrentSlotPerformed?.Invoke(2); 
            _actions.Hotbar.Slot4.performed += _ => PlayerChangeCurrentSlotPerformed?.Invoke(3); 

            _actions.UI.Back.performed += _ => UIBackPerformed?.Invoke();

            _actions.Voice.Talk.performed += _ => VoiceTalkPerformed?.Invoke();
            _actions.Voice.Talk.canceled += _ => VoiceTalkFinished?.Invoke();
        }

        public void SwitchToUI()
        {
            // Both maps are shut first so that only one of UI and Player is live after the switch.
            DisableAll();

            _actions.UI.Enable();
            // The cursor is shown and freed for menus, and the event is raised last so listeners
            // see the final map and cursor state.
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;

            SwitchedToUI?.Invoke();
        }

        public void SwitchToGameplay()
        {
            DisableAll();

            _actions.Player.Enable();
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;

            SwitchedToGameplay?.Invoke();
        }

        private void DisableAll()
        {
            _actions.UI.Disable();
            _actions.Player.Disable();
        }
    }
}
