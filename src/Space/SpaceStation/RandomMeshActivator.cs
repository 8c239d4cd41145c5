/*
 * The server picks one random entry from a list of variant objects and activates only that one.
 * The index is a SyncVar, so clients apply the same choice when they start.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Space.SpaceStation
{
    public class RandomMeshActivator : NetworkBehaviour
    {
        [SerializeField] private List<GameObject> _variants = new();
        /// <summary>
        /// A value of -1 means nothing has been chosen yet, and ApplySelection ignores it.
        /// </summary>
        [SyncVar] private int _activeVariantIndex = -1;

        public override void OnStartServer()
        {
            if (_variants.Count == 0) return;

            // The integer Range excludes its upper bound, so 3 variants give 0, 1 or 2.
            _activeVariantIndex = Random.Range(0, _variants.Count);
            
            ApplySelection();
        }

        public override void OnStartClient()
        {
            ApplySelection();
        }

        private void ApplySelection()
        {
            if (_variants.Count == 0 || _activeVariantIndex < 0 || _activeVariantIndex >= _variants.Count)
                return;

            for (var i = 0; i < _variants.Count; i++)
            {
                if (_variants[i] != null)
                {
                    // The chosen variant is activated and every other non-null variant is
                    // deactivated.
                    _variants[i].SetActive(i == _activeVariantIndex);
                }
            }
        }
    }
}
