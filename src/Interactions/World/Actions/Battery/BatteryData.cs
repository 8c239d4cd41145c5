/*
 * The battery state holds a single charge value, 100 by default, and BatteryVisuals turns a synced
 * state into a color on one material of a mesh renderer. The visuals pick the first threshold, in
 * ascending key order, that the charge does not exceed, and fall back to the highest threshold's
 * color. They also own the material instance they read from the renderer.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using Game.Infrastructure.Utils;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World.Actions.Battery
{
    /// <summary>
    /// Stores the current charge of the battery.
    /// </summary>
    [Serializable]
    public class BatteryData : ItemStateData
    {
        /// <summary>
        /// Current charge percentage of the battery.
        /// </summary>
        public float Charge = 100;
    }
    
    /// <summary>
    /// Handles client-side visuals of the battery, such as updating its charge indicator color.
    /// </summary>
    public class BatteryVisuals : ItemVisuals
    {
        [SerializeField] private MeshRenderer _meshRenderer;
        [SerializeField] private int _materialIndex = 1;
        [SerializeField] private string _colorPropertyName = "_BaseColor";

        [SerializeField] private List<SerializedPair<int, HDRColor>> _colorByLessCharge;

        private Material _powerCellMaterial;

        private void Awake()
        {
            InitializeMaterial();
        }

        private void InitializeMaterial()
        {
            if (_powerCellMaterial == null && _meshRenderer != null)
            {
                // Renderer.materials returns instanced copies, so this material belongs to this
                // object alone and is destroyed in OnDestroy.
                _powerCellMaterial = _meshRenderer.materials[_materialIndex];
            }
        }

        /// <summary>
        /// Updates the battery's visuals based on the deserialized data.
        /// </summary>
        public override void UpdateData(byte[] data)
        {
            if (data == null || data.Length == 0)
                return;

            var batteryData = ItemStateData.Deserialize<BatteryData>(data);
            if (batteryData == null || _colorByLessCharge == null || _colorByLessCharge.Count == 0)
                return;
            
            // InitializeMaterial is called again here in case UpdateData runs before Awake has set
            // up the material.
            InitializeMaterial();

            if (_powerCellMaterial == null)
            {
                this.LogError("Material or MeshRenderer is missing on BatteryVisuals!");
                return;
            }

            // The list is sorted on every call, so the entry order in the inspector does not
            // matter.
            var sortedColors = _colorByLessCharge.OrderBy(x => x.Key).ToList();
            
            var colorToApply = sortedColors.Last().Value; 

            foreach (var entry in sortedColors)
            {
                // Example: with thresholds 20, 50 and 100, a charge of 35 selects the 50 entry,
                // and a charge of 120 matches none and keeps the 100 entry's color.
                if (batteryData.Charge <= entry.Key)
                {
                    colorToApply = entry.Value;
                    break; 
                }
            }

            _powerCellMaterial.SetColor(_colorPropertyName, colorToApply.Color);
        }
        
        private void OnDestroy()
        {
            if (_powerCellMaterial != null)
            {
                Destroy(_powerCellMaterial);
            }
        }
    }
}
