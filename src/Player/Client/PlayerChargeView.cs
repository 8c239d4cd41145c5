/*
 * Tints the local player's meshes to show charge. On each change it picks a threshold band,
 * colours that many renderers with the band's colour and paints the rest with the disabled colour.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Player.Charge;
using Game.Infrastructure.Utils;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Client
{
    public class PlayerChargeView : NetworkBehaviour
    {
        [SerializeField] private PlayerCharge _playerCharge;
        [SerializeField] private Color _disabledColor;
        [SerializeField] private List<MeshRenderer> _meshRenderers;
        [SerializeField] private List<SerializedPair<int, HDRColor>> _colorByLessCharge;

        private int _rangeIndex = -1;
        private static readonly int ColorProperty = Shader.PropertyToID("_BaseColor");

        public override void OnStartLocalPlayer()
        {
            _playerCharge.ClientChargeChanged += OnChargeChanged;
            // Paints once with the current value, since the event fires only on later changes.
            OnChargeChanged(_playerCharge.Charge);
        }

        private void OnChargeChanged(float charge)
        {
            // The first entry whose Key is at or above the charge wins, so with ascending keys 25,
            // 50 and 100, a charge of 40 gives index 1.
            for (var i = 0; i < _colorByLessCharge.Count; i++)
            {
                if (charge <= _colorByLessCharge[i].Key)
                {
                    _rangeIndex = i;
                    RepaintMeshes();
                    return;
                }
            }

            // Charge above every key uses the last band; an empty list gives -1, which paints
            // every mesh with the disabled colour.
            _rangeIndex = _colorByLessCharge.Count - 1;
            RepaintMeshes();
        }

        private void RepaintMeshes()
        {
            for (var i = 0; i < _meshRenderers.Count; i++)
            {
                if (i <= _rangeIndex)
                    SetColor(_meshRenderers[i], _colorByLessCharge[_rangeIndex].Value.Color);
                else
                    SetColor(_meshRenderers[i], _disabledColor);
            }
        }

        private void SetColor(Renderer rend, Color color)
        {
            // A property block overrides the colour per renderer without a material instance;
            // reading the existing block first keeps its other properties.
            var mpb = new MaterialPropertyBlock();
            rend.GetPropertyBlock(mpb);
            mpb.SetColor(ColorProperty, color);
            rend.SetPropertyBlock(mpb);
        }
    }
}
