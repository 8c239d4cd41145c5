/*
 * Fades a warp visual effect and a set of cylinder materials in or out together. Play and Stop
 * restart one coroutine, which moves a shared 0–1 amount by _rate per second and writes amount ×
 * _effectMultiplier to the effect and the plain amount to each cylinder material. Only a fade-out
 * stops the effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;

namespace Game.Infrastructure.Core.Views
{
    public class SpaceWarpView : MonoBehaviour
    {
        private static readonly int ActiveCylinderKey = Shader.PropertyToID("_Active");
        
        [SerializeField] private VisualEffect _warpEffect;
        [SerializeField] private List<MeshRenderer> _cylinderRenderers;
        
        [SerializeField] private float _rate;
        /// <summary>
        /// This must be nonzero, because both fades divide the effect's stored amount by it.
        /// </summary>
        [SerializeField] private float _effectMultiplier;
        
        private bool _warpActive;
        
        private const string  WarpAmountKey = "WarpAmount";
        
        private Coroutine _warpCoroutine;

        
        [ContextMenu(nameof(Play))]
        public void Play() => 
            Toggle(true);

        [ContextMenu(nameof(Stop))]
        public void Stop() => 
            Toggle(false);

        private void Toggle(bool active)
        {
            // Only one fade may run at a time; stopping the old one keeps two loops from taking
            // turns writing the amount.
            if (_warpCoroutine != null)
                StopCoroutine(_warpCoroutine);

            _warpActive = active;
            _warpCoroutine = StartCoroutine(ActivateParticles());
        }

        private IEnumerator ActivateParticles()
        {
            if (_warpActive)
            {
                _warpEffect.Play();
                
                // Starting from the current value lets a fade-in resume where a fade-out stopped; the
                // effect holds the amount times the multiplier.
                float amount = _warpEffect.GetFloat(WarpAmountKey) / _effectMultiplier;

                // With _rate 0.5, a fade from 0 takes about two seconds; the last step can end
                // slightly above 1, since nothing clamps it.
                while (amount < 1 && _warpActive)
                {
                    amount += _rate * Time.deltaTime;

                    _warpEffect.SetFloat(WarpAmountKey, amount * _effectMultiplier);
                    _cylinderRenderers.ForEach(r => r.material.SetFloat(ActiveCylinderKey, amount));
                    yield return null;
                }
            }
            else
            {
                float amount = _warpEffect.GetFloat(WarpAmountKey) / _effectMultiplier;
                
                while (amount > 0)
                {
                    amount -= _rate * Time.deltaTime;
                    
                    _warpEffect.SetFloat(WarpAmountKey, amount * _effectMultiplier);
                    _cylinderRenderers.ForEach(r => r.material.SetFloat(ActiveCylinderKey, amount));
                    yield return null;
                }

                // The last loop step leaves zero or a slightly negative amount, so the amount is
                // reset to exactly 0 before the effect stops.
                _warpEffect.SetFloat(WarpAmountKey, 0);
                _warpEffect.Stop();
            }
        }
    }
}
