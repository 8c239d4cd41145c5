/*
 * Shows the ventilation's overall progress on a main screen as the average of its screws' ratios,
 * computed every frame, and fires a "Repaired" animator trigger once the ventilation is repaired.
 */
using R3;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.RepairableItems.Ventilation
{
    public class VentilationVisuals : MonoBehaviour
    {
        [SerializeField] private Ventilation _ventilation;

        [SerializeField] private Renderer _mainScreenRenderer;
        [SerializeField] private string _progressPropertyName;

        [SerializeField] private Animator _animator;

        private MaterialPropertyBlock _propBlock;

        private void Start()
        {
            _propBlock = new MaterialPropertyBlock();

            _ventilation.IsRepairedReactive
                .Where(isRepaired => isRepaired)
                .Subscribe(_ => OnRepaired())
                .RegisterTo(destroyCancellationToken);
        }

        private void Update()
        {
            // Skipping when there are no screws avoids dividing by zero below.
            if (_ventilation.SpawnedScrews.Count == 0 || _mainScreenRenderer == null)
                return;

            float totalProgress = 0f;
            foreach (var screw in _ventilation.SpawnedScrews)
            {
                // A destroyed screw adds nothing but still counts in the divisor, so screws at 1
                // and 1 plus a destroyed one average about 0.67.
                if (screw != null)
                {
                    totalProgress += screw.ProgressRatio.CurrentValue;
                }
            }

            float averageProgress = totalProgress / _ventilation.SpawnedScrews.Count;

            _mainScreenRenderer.GetPropertyBlock(_propBlock);
            // The property block sets the screen value on this renderer without creating a
            // material instance.
            _propBlock.SetFloat(_progressPropertyName, averageProgress);
            _mainScreenRenderer.SetPropertyBlock(_propBlock);
        }

        private void OnRepaired()
        {
            _animator.SetTrigger("Repaired");
        }
    }
}
