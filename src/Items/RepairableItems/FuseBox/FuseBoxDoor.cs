/*
 * A networked panel door that toggles open and closed on each interaction until the fuse box locks
 * it. The open state is a SyncVar whose hook plays the matching sound and fires the animator
 * trigger wherever the change arrives. The lock flag is synced as well, so the hint reads
 * "Blocked" on every instance.
 */
using Game.Infrastructure.Core.Interactions;
using Game.Infrastructure.Core.Player;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.RepairableItems.FuseBox
{
    public class FuseBoxDoor : NetworkBehaviour, IInteractable
    {
        [SerializeField] private NetworkAnimator _animator;
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip _closeDoorAudioClip;
        [SerializeField] private AudioClip _openDoorAudioClip;

        [SyncVar(hook = nameof(OnDoorStateChanged))]
        private bool _isOpen;

        [SyncVar]
        private bool _isLocked;

        public bool IsOpen => _isOpen;

        public GameObject GameObject => gameObject;
        /// <summary>
        /// The interaction needs a one-second hold.
        /// </summary>
        public float HoldTime => 1f;
        public bool IsUsable => true;

        public void Interact(SteamPlayer player)
        {
            // Once locked, interaction does nothing; nothing shown here clears the lock, so
            // CloseAndLock is final.
            if (_isLocked) return;
            _isOpen = !_isOpen;
        }

        public string GetHint()
        {
            if (_isLocked) return "Blocked";
            return !_isOpen ? "Open panel" : "Close panel";
        }

        [Server]
        public void CloseAndLock()
        {
            _isOpen = false;
            _isLocked = true;
        }

        private void OnDoorStateChanged(bool oldState, bool newState)
        {
            _audioSource.PlayOneShot(newState ? _openDoorAudioClip : _closeDoorAudioClip);

            var trigger = newState ? "ToOpen" : "ToClose";
            _animator.SetTrigger(trigger);
        }
    }
}
