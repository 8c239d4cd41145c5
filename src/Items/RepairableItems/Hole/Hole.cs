/*
 * A repairable hole that shows the patch visual matching the item currently being applied and
 * hides the hole visual once repaired.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.RepairableItems.Hole
{
    public class Hole : BaseRepairableItem
    {
        [SerializeField] private GameObject _holeVisual;
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private List<PatchVisual> _patchVisuals;

        protected override void OnRepairInProgressChanged(int oldId, int newId)
        {
            base.OnRepairInProgressChanged(oldId, newId);

            // After repair the patch visuals are left as they are.
            if (IsRepaired) return;

            // Only the patch whose item id equals newId is shown; an id that matches no patch
            // hides them all.
            foreach (var patch in _patchVisuals)
            {
                if (patch.VisualPrefab != null)
                {
                    patch.VisualPrefab.SetActive(patch.ItemData.Id == newId);
                }
            }
        }

        protected override void OnRepairedStateChanged(bool oldState, bool newState)
        {
            base.OnRepairedStateChanged(oldState, newState);

            if (_holeVisual != null)
            {
                _holeVisual.SetActive(!newState);
            }

            // The audio stops only when the hole becomes repaired and is not restarted if that
            // state turns false again.
            if (_audioSource != null && newState)
            {
                _audioSource.Stop();
            }
        }
    }
}
