/*
 * Publishes the reverse of this object's forward axis as a global shader vector every frame, in
 * edit mode too.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Views
{
    [ExecuteInEditMode]
    public class DirectionalLightShader : MonoBehaviour
    {
        private void Update() => 
            Shader.SetGlobalVector("_LightDirectionVec", -transform.forward);
    }
}
