/*
 * Keeps the local player's camera, microphone input, push-to-talk and input-volume filter in step
 * with the settings service. Start takes the service from the locator and subscribes each setting
 * to the matching component setter. OnDestroy disposes every subscription. The input-device
 * setting is stored as an index into Unity's Microphone.devices list, and OnInputDeviceChanged
 * turns it into a device name.
 */
using System;
using Game.Infrastructure.Core.Player.Camera;
using Game.Infrastructure.Core.Player.Voice;
using Game.Infrastructure.Core.Services.Settings;
using Game.Infrastructure.Injection.ServiceLocator;
using MetaVoiceChat.Input.Mic;
using R3;
using UnityEngine;

namespace Game.Infrastructure.Core.Player
{
    public class PlayerSettings : MonoBehaviour
    {
        [SerializeField] private PlayerCamera _playerCamera;
        [SerializeField] private VcMicAudioInput _audioInput;
        [SerializeField] private PlayerVoicePushToTalk _playerVoicePushToTalk;
        [SerializeField] private PlayerVolumeInputFilter _playerVolumeInputFilter;

        /// <summary>
        /// Stays null until Start runs, so no other method here may use it before then.
        /// </summary>
        private ISettingsService _settingsService;

        private IDisposable _sensitivitySubscription;
        private IDisposable _mouseAccelerationSubscription;
        private IDisposable _fovSubscription;
        private IDisposable _inputDeviceSubscription;
        private IDisposable _pushToTalkSubscription;
        private IDisposable _playerVolumeInputFilterSubscription;

        private void Start()
        {
            _settingsService = G.Get<ISettingsService>();

            _sensitivitySubscription = _settingsService.Input.Sensitivity.Subscribe(_playerCamera.SetSensitivity);
            _mouseAccelerationSubscription =
                _settingsService.Input.MouseAcceleration.Subscribe(_playerCamera.SetMouseAcceleration);
            _fovSubscription = _settingsService.Graphics.FOV.Subscribe(_playerCamera.SetFOV);
            _inputDeviceSubscription = _settingsService.Audio.InputDevice.Subscribe(OnInputDeviceChanged);
            _pushToTalkSubscription = _settingsService.Audio.PushToTalk.Subscribe(_playerVoicePushToTalk.SetEnabled);
            _playerVolumeInputFilterSubscription =
                _settingsService.Audio.InputVolume.Subscribe(_playerVolumeInputFilter.ChangeVolume);

            // Four settings also get their current value applied directly here. FOV and
            // push-to-talk get theirs only through their subscriptions.
            _playerCamera.SetSensitivity(_settingsService.Input.Sensitivity.Value);
            _playerCamera.SetMouseAcceleration(_settingsService.Input.MouseAcceleration.Value);
            OnInputDeviceChanged(_settingsService.Audio.InputDevice.Value);
            _playerVolumeInputFilter.ChangeVolume(_settingsService.Audio.InputVolume.Value);
        }

        /// <summary>
        /// Restarts recording on the microphone input and leaves the selected device as it is.
        /// </summary>
        public void ResetMic()
        {
            _audioInput.RestartRecording();
        }

        private void OnInputDeviceChanged(int index)
        {
            var devices = Microphone.devices;
            // An index outside the current device list leaves the previous device selected. For
            // example, with two microphones, -1 and 2 are both ignored, which also covers a saved
            // index for a device that has since been unplugged.
            if (index < 0 || index >= devices.Length) return;

            _audioInput.SetSelectedDevice(devices[index]);
        }

        private void OnDestroy()
        {
            // The null-conditional calls cover an object destroyed before Start ran, when no
            // subscription exists yet.
            _sensitivitySubscription?.Dispose();
            _mouseAccelerationSubscription?.Dispose();
            _fovSubscription?.Dispose();
            _inputDeviceSubscription?.Dispose();
            _pushToTalkSubscription?.Dispose();
            _playerVolumeInputFilterSubscription?.Dispose();
        }
    }
}
