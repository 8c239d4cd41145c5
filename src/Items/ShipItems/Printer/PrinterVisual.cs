/*
 * Shows the tarpaulin over the printer while its shop unlock is locked, and hides it once
 * UnlockableEntity reports the unlock.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Items.ShipItems.Printer
{
    public class PrinterVisual : UnlockableEntity
    {
        [SerializeField] private GameObject _tarpaulin;
        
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
