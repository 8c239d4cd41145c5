/*
 * Shows a fuse box's charge as a row of lit meshes whose colour depends on the charge level. It
 * subscribes to the box's CurrentCharge stream in Start and redraws on each value. The
 * subscription is disposed in OnDestroy. Colours are written through a shared
 * MaterialPropertyBlock, so the renderers' materials are not copied.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using R3;

namespace Game.Infrastructure.Core.Items.RepairableItems.FuseBox
{
    [RequireComponent(typeof(Items.RepairableItems.FuseBox.FuseBox))]
    public class FuseBoxVisuals : MonoBehaviour
    {
        [SerializeField] private Items.RepairableItems.FuseBox.FuseBox _fuseBox;
        
        [SerializeField] private List<MeshRenderer> _chargeMeshes;
        /// <summary>
        /// Each key is an upper bound in percent for its colour, and the list does not need to be
        /// sorted.
        /// </summary>
        [SerializeField] private List<Utils.SerializedPair<int, Utils.HDRColor>> _colorByLessCharge;
        
        [SerializeField] private string _colorPropertyName = "_BaseColor";
        [SerializeField] private Color _emptyColor = Color.white;

        private MaterialPropertyBlock _propertyBlock;
        private int _colorPropertyID;
        private System.IDisposable _disposable;

        private void Awake()
        {
            // RequireComponent ensures a FuseBox exists on this object to fall back to.
            if (_fuseBox == null)
            {
                _fuseBox = GetComponent<Items.RepairableItems.FuseBox.FuseBox>();
            }

            _propertyBlock = new MaterialPropertyBlock();
            _colorPropertyID = Shader.PropertyToID(_colorPropertyName);
        }
        

        private void Start()
        {
            _disposable = _fuseBox.CurrentCharge.Subscribe(UpdateChargeMeshes);
        }
        

        private void UpdateChargeMeshes(float currentCharge)
        {
            // Charge is clamped to 0..1 of RewardCharge before scaling, so overcharge shows 100
            // percent and negative charge shows 0.
            float percent = Mathf.Clamp01(currentCharge / _fuseBox.RewardCharge) * 100f;
            
            // For example, 45 percent with 10 meshes gives 4.5, which floors to 4 lit meshes.
            // Meshes past that index get _emptyColor.
            int lightsToShow = Mathf.FloorToInt(percent / 100f * _chargeMeshes.Count);
            
            Color targetColor = GetTargetColorForPercent(percent);

            for (int i = 0; i < _chargeMeshes.Count; i++)
            {
                bool shouldBeOn = i < lightsToShow;
                Color currentColor = shouldBeOn ? targetColor : _emptyColor;
                
                if (_chargeMeshes[i] != null)
                {
                    // Reading the renderer's block first keeps any other properties already set on
                    // it.
                    _chargeMeshes[i].GetPropertyBlock(_propertyBlock);
                    _propertyBlock.SetColor(_colorPropertyID, currentColor);
                    _chargeMeshes[i].SetPropertyBlock(_propertyBlock);
                }
            }
        }

        private Color GetTargetColorForPercent(float percent)
        {
            if (percent <= 0 || _colorByLessCharge == null || _colorByLessCharge.Count == 0)
                return _emptyColor;
            
            List<Utils.SerializedPair<int, Utils.HDRColor>> sortedColors =
                _colorByLessCharge.OrderBy(x => x.Key).ToList();

            Color resultColor = sortedColors.Last().Value.Color;
            
            foreach (var pair in sortedColors)
            {
                if (percent <= pair.Key)
                {
                    resultColor = pair.Value.Color;
                    break;
                }
            }

            return resultColor;
        }

        private void OnDestroy()
        {
            _disposable?.Dispose();
        }
    }
}
