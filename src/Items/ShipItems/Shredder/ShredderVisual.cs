/*
 * Shredder visuals. The tarpaulin shows while the unlock is locked and hides once it is unlocked.
 * PlayEatingAnimation, called from Shredder's RPC, fires "ToEat" on every listed animator.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.ShipItems.Shredder
{
    public class ShredderVisual : UnlockableEntity
    {
        [SerializeField] private List<Animator> _animator;

        [SerializeField] private GameObject _fish;
        [SerializeField] private GameObject _tarpaulin;
        
        public void PlayEatingAnimation()
        {
            foreach (Animator animator in _animator)
            {
                animator.SetTrigger("ToEat");
            }
        }

        protected override void OnUnlocked()
        {
            ChangeVisibility(false);
        }

        protected override void OnLocked()
        {
            ChangeVisibility(true);
        }

        private void ChangeVisibility(bool visible)
        {
            _tarpaulin.SetActive(visible);
        }
    }
}
