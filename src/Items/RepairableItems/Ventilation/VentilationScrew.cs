/*
 * A screw tightened by spin progress that clients send to the server. When the progress reaches
 * _spinsToTighten, the screw is repaired and asks its parent ventilation to check all of its
 * screws. The progress is a SyncVar, turned into a 0 to 1 ratio for the visuals.
 */
using Mirror;
using R3;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.RepairableItems.Ventilation
{
    public class VentilationScrew : BaseRepairableItem
    {
        [SerializeField] private float _spinsToTighten = 3f;

        [SyncVar(hook = nameof(OnProgressChanged))]
        private float _currentProgress;

        private readonly ReactiveProperty<float> _progressRatio = new(0f);

        public ReadOnlyReactiveProperty<float> ProgressRatio => _progressRatio;

        private Ventilation _parentVentilation;

        [Server]
        public void Setup(Ventilation parent)
        {
            _parentVentilation = parent;
        }

        public override float GetUseHoldTime(Interactions.World.ItemData itemData)
        {
            // An infinite hold time means holding never completes the use; progress comes only
            // through CmdAddProgress.
            return float.PositiveInfinity;
        }


        [Command(requiresAuthority = false)]
        public void CmdAddProgress(float amountToAdd)
        {
            if (IsRepaired) return;
            // NaN, infinite and non-positive amounts are ignored, so progress can only grow.
            if (float.IsNaN(amountToAdd) || float.IsInfinity(amountToAdd) || amountToAdd <= 0f) return;

            _currentProgress += amountToAdd;

            // Clamped to the target: with a target of 3, a progress of 2.5 plus 0.8 stores 3 and
            // repairs the screw.
            if (_currentProgress >= _spinsToTighten)
            {
                _currentProgress = _spinsToTighten;
                Repair();
            }
        }

        [Server]
        public override void Repair()
        {
            base.Repair();

            if (_parentVentilation != null)
            {
                _parentVentilation.CheckAllScrews();
            }
        }

        private void OnProgressChanged(float oldVal, float newVal)
        {
            // A progress of 1.5 out of 3 gives a ratio of 0.5.
            _progressRatio.Value = newVal / _spinsToTighten;
        }
    }
}
