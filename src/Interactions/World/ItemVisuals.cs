/*
 * Visual component of an item that reacts to state bytes and toggles its use effects.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World
{
    public class ItemVisuals : MonoBehaviour
    {
        [SerializeField] private GameObject _useEffects;
        
        /// <summary>
        /// Does nothing here; subclasses decode the state bytes that WorldItem passes in whenever
        /// its state changes.
        /// </summary>
        public virtual void UpdateData(byte[] data)
        {
            
        }

        public void OnUseAction(bool isUsing)
        {
            if (_useEffects == null)
                return;
        
            // Calls SetActive only when the active flag changes.
            if (_useEffects.activeSelf != isUsing)
                _useEffects.SetActive(isUsing);
        }
    }
}
