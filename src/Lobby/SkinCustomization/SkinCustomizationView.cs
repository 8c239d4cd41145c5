/*
 * Lobby preview for customizing the player's skin: loads saved SkinData, wires three choice views
 * for head model, head color and body color, and applies each choice to the preview. Color indices
 * become texture offsets set through material property blocks on the matching renderers. Edits
 * only change the in-memory SkinData, which is saved back through the skin service when this
 * object is destroyed.
 */
using System.Collections.Generic;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Utils;
using UnityEngine;

namespace Game.Infrastructure.Core.Lobby.SkinCustomization
{
    public class SkinCustomizationView : MonoBehaviour
    {
        /// <summary>
        /// Each entry pairs a head object with the renderers that get that head's color.
        /// </summary>
        [SerializeField] private List<SerializedPair<GameObject, List<Renderer>>> _heads;
        [SerializeField] private List<Renderer> _bodyMainRenderers;
        [SerializeField] private int _colorsCount;
        
        [Header("Choices")]
        [SerializeField] private SkinCustomizationChoiceView _headChoice;
        [SerializeField] private SkinCustomizationChoiceView _headColorChoice;
        [SerializeField] private SkinCustomizationChoiceView _bodyMainColorChoice;
        
        private static readonly int MainTextSt = Shader.PropertyToID("_BaseMap_ST");

        private SkinData _skinData;

        private void Start()
        {
            _skinData =  ServiceLocator.G.Get<ISkinCustomizationService>().GetSkinData();
            
            // Bounds are last valid indices, one less than each count.
            _headChoice.SetMax(_heads.Count - 1);
            _headColorChoice.SetMax(_colorsCount - 1);
            _bodyMainColorChoice.SetMax(_colorsCount - 1);

            _headChoice.Selected += OnHeadChosen;
            _headColorChoice.Selected += OnHeadColorChosen;
            _bodyMainColorChoice.Selected += OnBodyMainColorChosen;

            // Applies the saved skin before the choice views show their initial entries;
            // SetInitialChoice does not raise Selected, so these calls are what paint the preview.
            OnHeadChosen(_skinData.Head);
            OnHeadColorChosen(_skinData.HeadColor);
            OnBodyMainColorChosen(_skinData.BodyColorMain);
            
            _headChoice.SetInitialChoice(_skinData.Head);
            _headColorChoice.SetInitialChoice(_skinData.HeadColor);
            _bodyMainColorChoice.SetInitialChoice(_skinData.BodyColorMain);
        }

        private void OnHeadChosen(int index)
        {
            foreach (SerializedPair<GameObject, List<Renderer>> head in _heads)
            {
                head.Key.gameObject.SetActive(false);
            }

            _skinData.Head = index;
            _heads[index].Key.gameObject.SetActive(true);
            // Color is reapplied because the newly shown head has its own renderers.
            OnHeadColorChosen(_skinData.HeadColor);
        }

        private void OnHeadColorChosen(int index)
        {
            _skinData.HeadColor = index;
            
            foreach (Renderer fishHeadRenderer in _heads[_skinData.Head].Value)
            {
                var mat = new MaterialPropertyBlock();
                
                fishHeadRenderer.GetPropertyBlock(mat);
                // The color index picks a cell in a four-column grid: x offset is 0.25 times index
                // mod 4, y offset is 0.25 plus 0.25 per full row; index 5 gives x 0.25 and y 0.5.
                mat.SetVector(MainTextSt, new Vector4(1, 1, 0.25f * _skinData.HeadColor % 1, 0.25f + 0.25f * Mathf.FloorToInt(_skinData.HeadColor * 0.25f)));
                
                fishHeadRenderer.SetPropertyBlock(mat);
            }
        }
        
        private void OnBodyMainColorChosen(int index)
        {
            _skinData.BodyColorMain = index;
            
            foreach (Renderer bodyRenderer in _bodyMainRenderers)
            {
                var mat = new MaterialPropertyBlock();
                
                bodyRenderer.GetPropertyBlock(mat);
                mat.SetVector(MainTextSt, new Vector4(1, 1, 0.25f * _skinData.BodyColorMain % 1, 0.25f + 0.25f * Mathf.FloorToInt(_skinData.BodyColorMain * 0.25f)));
                
                bodyRenderer.SetPropertyBlock(mat);
            }
        }

        private void OnDestroy()
        {
            // Saving here means choices persist only when the view is torn down.
            ServiceLocator.G.Get<ISkinCustomizationService>().SetSkinData(_skinData);
            
            _headChoice.Selected -= OnHeadChosen;
            _headColorChoice.Selected -= OnHeadColorChosen;
            _bodyMainColorChoice.Selected -= OnBodyMainColorChosen;
        }
    }
}
