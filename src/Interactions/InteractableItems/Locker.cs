/*
 * Locker variant of the open/close item that plays an open or close sound on top of the base
 * animator trigger each time the synced state changes.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.InteractableItems
{
    public class Locker : OpenCloseItem
    {
        [SerializeField] private AudioClip _closeAudioClip;
        [SerializeField] private AudioClip _openAudioClip;

        protected override string ItemName => "Locker";

        protected override void OnChangeState(bool oldState, bool newState)
        {
            base.OnChangeState(oldState, newState);
            _audioSource.PlayOneShot(newState ? _openAudioClip : _closeAudioClip);
        }
    }
}
