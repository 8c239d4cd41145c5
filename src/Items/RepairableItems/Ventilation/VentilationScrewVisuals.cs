/*
 * Drives a screw's mesh motion, its screen shader value and the hiding of an object after repair,
 * all from the screw's reactive progress and repaired state.
 */
using Cysharp.Threading.Tasks;
using R3;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.RepairableItems.Ventilation
{
    public class VentilationScrewVisuals : MonoBehaviour
    {
        [SerializeField] private VentilationScrew _screw;
        [SerializeField] private Transform _meshTransform;
        [SerializeField] private Vector3 _startLocalPos;
        [SerializeField] private Vector3 _endLocalPos;
        [SerializeField] private float _spins = 4f;

        [SerializeField] private Renderer _screenRenderer;
        [SerializeField] private string _progressPropertyName;

        [SerializeField] private GameObject _objectToDisable;

        private MaterialPropertyBlock _propBlock;

        private void Start()
        {
            _propBlock = new MaterialPropertyBlock();

            // Each ratio moves the mesh from the start to the end position and turns it _spins
            // full turns across the whole range; a ratio of 0.5 with 4 spins gives 720 degrees.
            _screw.ProgressRatio
                .Subscribe(ratio =>
                {
                    _meshTransform.localPosition = Vector3.Lerp(_startLocalPos, _endLocalPos, ratio);
                    _meshTransform.localRotation = Quaternion.Euler(0f, ratio * 360f * _spins, 0f);

                    // The property block sets the screen value for this renderer only, without
                    // creating a material instance.
                    _screenRenderer.GetPropertyBlock(_propBlock);
                    _propBlock.SetFloat(_progressPropertyName, ratio);
                    _screenRenderer.SetPropertyBlock(_propBlock);
                })
                .RegisterTo(destroyCancellationToken);

            _screw.IsRepairedReactive
                .Where(isRepaired => isRepaired)
                .Subscribe(_ =>
                {
                    DisableObjectAfterDelay().Forget();
                })
                .RegisterTo(destroyCancellationToken);
        }

        private async UniTaskVoid DisableObjectAfterDelay()
        {
            // Waits one second; destroying this object cancels the wait, so the deactivation does
            // not follow.
            await UniTask.Delay(1000, cancellationToken: destroyCancellationToken);
            if (_objectToDisable != null)
            {
                _objectToDisable.SetActive(false);
            }
        }
    }
}
