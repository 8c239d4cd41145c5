/*
 * Binds the audio settings panel to the settings service and the audio service. Start reads the
 * stored values into the controls before adding listeners, so filling the UI writes nothing back,
 * and then pushes the four mixer volumes to the audio service by hand. After that, each control
 * change is written into the settings, and volume changes also go straight to the audio service;
 * the input device, input volume and push-to-talk are only stored. The microphone list is rebuilt
 * whenever the input system reports a device change.
 */
using System.Linq;
using Game.Infrastructure.Core.Services.Audio;
using Game.Infrastructure.Core.Services.Settings;
using Game.Infrastructure.Injection.ServiceLocator;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Settings
{
    public class AudioSettingsView : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown _inputDeviceDropdown;
        [SerializeField] private Toggle _pushToTalk;
        [SerializeField] private Slider _inputVolumeSlider;
        [SerializeField] private Slider _masterVolumeSlider;
        [SerializeField] private Slider _musicVolumeSlider;
        [SerializeField] private Slider _sfxVolumeSlider;
        [SerializeField] private Slider _voiceChatVolumeSlider;
        /// <summary>
        /// Scales between the slider position and the stored input volume: with 5, a stored 2.5
        /// shows as 0.5, and a slider at 0.5 stores 2.5.
        /// </summary>
        [SerializeField] private float _inputVolumeMultiplier = 5f;

        private ISettingsService _service;
        private IAudioService _audioService;

        private void Start()
        {
            _service = G.Get<ISettingsService>();
            _audioService = G.Get<IAudioService>();
            
            // Fills the dropdown once at start; SetOptions ignores both arguments.
            SetOptions(null, InputDeviceChange.Added);
            InputSystem.onDeviceChange += SetOptions;

            // The stored device is a dropdown index, so it selects whichever microphone sits at
            // that position in the current list.
            _inputDeviceDropdown.value = _service.Audio.InputDevice.Value;
            _pushToTalk.isOn = _service.Audio.PushToTalk.Value;
            _inputVolumeSlider.value = _service.Audio.InputVolume.Value / _inputVolumeMultiplier;
            _masterVolumeSlider.value = _service.Audio.MasterVolume.Value;
            _musicVolumeSlider.value = _service.Audio.MusicVolume.Value;
            _sfxVolumeSlider.value = _service.Audio.SfxVolume.Value;
            _voiceChatVolumeSlider.value = _service.Audio.VoiceChatVolume.Value;

            // Setting the slider values reached no handler, so these calls apply the stored
            // volumes to the audio service once and write the same values back into the settings.
            OnMasterVolumeSliderValueChanged(_service.Audio.MasterVolume.Value);
            OnMusicVolumeSliderValueChanged(_service.Audio.MusicVolume.Value);
            OnSfxVolumeSliderValueChanged(_service.Audio.SfxVolume.Value);
            OnVoiceChatVolumeSliderValueChanged(_service.Audio.VoiceChatVolume.Value);
            
            _inputDeviceDropdown.onValueChanged.AddListener(OnInputDeviceDropdownChanged);
            _pushToTalk.onValueChanged.AddListener(OnToggleValueChanged);
            _inputVolumeSlider.onValueChanged.AddListener(OnInputVolumeSliderValueChanged);
            _masterVolumeSlider.onValueChanged.AddListener(OnMasterVolumeSliderValueChanged);
            _musicVolumeSlider.onValueChanged.AddListener(OnMusicVolumeSliderValueChanged);
            _sfxVolumeSlider.onValueChanged.AddListener(OnSfxVolumeSliderValueChanged);
            _voiceChatVolumeSlider.onValueChanged.AddListener(OnVoiceChatVolumeSliderValueChanged);
        }

        private void OnToggleValueChanged(bool value) => 
            _service.Audio.PushToTalk.Value = value;

        /// <summary>
        /// Rebuilds the options from the current microphone names on every device change, whatever
        /// the device or the kind of change.
        /// </summary>
        private void SetOptions(InputDevice _1, InputDeviceChange _2)
        {
            _inputDeviceDropdown.options.Clear();
            _inputDeviceDropdown.AddOptions(Microphone.devices.ToList());
        }

        private void OnInputVolumeSliderValueChanged(float value)
        {
            // Undoes the display scaling before storing, as the inverse of the division in Start.
            value *= _inputVolumeMultiplier;
            _service.Audio.InputVolume.Value = value;
        }

        private void OnMasterVolumeSliderValueChanged(float value)
        {
            _service.Audio.MasterVolume.Value = value;
            _audioService.SetMasterVolume(value);
        }

        private void OnMusicVolumeSliderValueChanged(float value)
        {
            _service.Audio.MusicVolume.Value = value;
            _audioService.SetMusicVolume(value);
        }

        private void OnSfxVolumeSliderValueChanged(float value)
        {
            _service.Audio.SfxVolume.Value = value;
            _audioService.SetSfxVolume(value);
        }

        private void OnVoiceChatVolumeSliderValueChanged(float value)
        {
            _service.Audio.VoiceChatVolume.Value = value;
            _audioService.SetVoiceChatVolume(value);
        }
        
        /// <summary>
        /// Stores the position in the microphone list, not a device name.
        /// </summary>
        private void OnInputDeviceDropdownChanged(int index) => 
            _service.Audio.InputDevice.Value = index;

        private void OnDestroy()
        {
            // The device-change event is static, so without this it would keep calling SetOptions
            // on a destroyed view.
            InputSystem.onDeviceChange -= SetOptions;
            _inputDeviceDropdown.onValueChanged.RemoveListener(OnInputDeviceDropdownChanged);
            _pushToTalk.onValueChanged.RemoveListener(OnToggleValueChanged);
            _inputVolumeSlider.onValueChanged.RemoveListener(OnInputVolumeSliderValueChanged);
            _masterVolumeSlider.onValueChanged.RemoveListener(OnMasterVolumeSliderValueChanged);
            _musicVolumeSlider.onValueChanged.RemoveListener(OnMusicVolumeSliderValueChanged);
            _sfxVolumeSlider.onValueChanged.RemoveListener(OnSfxVolumeSliderValueChanged);
            _voiceChatVolumeSlider.onValueChanged.RemoveListener(OnVoiceChatVolumeSliderValueChanged);
        }
    }
}
