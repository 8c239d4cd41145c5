/*
 * Networked door-like item whose open state lives on the server. Interact flips _isOpen, Mirror
 * syncs it, and the OnChangeState hook fires the matching animator trigger wherever the change
 * arrives.
 */
using Game.Infrastructure.Core.Player;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.InteractableItems
{
    public abstract class OpenCloseItem : NetworkBehaviour, IInteractable
    {
        [SerializeField] protected float _holdTime = 1;
        [SerializeField] protected Animator _animator;
        [SerializeField] protected AudioSource _audioSource;

        [SyncVar(hook = nameof(OnChangeState))] 
        private bool _isOpen;
        
        protected abstract string ItemName { get; }
        public bool IsUsable => true;
        public GameObject GameObject => gameObject;


        public float HoldTime => _holdTime;

        [Server]
        public void Interact(SteamPlayer player)
        {
            // Only the server writes this field, and clients see the change through the SyncVar
            // hook rather than through this call.
            _isOpen = !_isOpen;
        }

        protected virtual void OnChangeState(bool oldState, bool newState)
        {
            string animatorTriggerName = newState ? "ToOpen" : "ToClose";
            _animator.SetTrigger(animatorTriggerName);
        }

        public string GetHint()
        {
            // The hint offers the opposite of the current state, so an open locker reads "Close
            // Locker".
            return _isOpen
                ? $"Close {ItemName}"
                : $"Open {ItemName}";
        }
    }
}
