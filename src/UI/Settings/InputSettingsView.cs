/*
 * Binds the sensitivity and acceleration sliders to the input settings, looking up the settings
 * service on every read and write instead of caching it.
 */
using Game.Infrastructure.Core.Services.Settings;
using Game.Infrastructure.Injection.ServiceLocator;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Settings
{
    public class InputSettingsView : MonoBehaviour
    {
        [SerializeField] private Slider _mouseSensitivity;
        [SerializeField] private Slider _mouseAcceleration;
        
        private void Start()
        {
            // Listeners are added before the stored values are set, so whenever a stored value
            // differs from the slider's current one, setting it fires the handler and writes the
            // slider's possibly clamped value back into the settings.
            _mouseSensitivity.onValueChanged.AddListener(OnMouseSensitivityChanged);
            _mouseAcceleration.onValueChanged.AddListener(OnMouseAccelerationChanged);
            
            _mouseSensitivity.value = G.Get<ISettingsService>().Input.Sensitivity.Value;
            _mouseAcceleration.value = G.Get<ISettingsService>().Input.MouseAcceleration.Value;
        }
        
        private void OnMouseSensitivityChanged(float value) => 
            G.Get<ISettingsService>().Input.Sensitivity.Value = value;

        private void OnMouseAccelerationChanged(float value) => 
            G.Get<ISettingsService>().Input.MouseAcceleration.Value = value;

        private void OnDestroy()
        {
            _mouseSensitivity.onValueChanged.RemoveListener(OnMouseSensitivityChanged);
            _mouseAcceleration.onValueChanged.RemoveListener(OnMouseAccelerationChanged);
        }
    }
}
