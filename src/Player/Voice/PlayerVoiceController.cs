/*
 * Routes a player's voice by life state. Alive players are heard fully 3D through the alive mixer
 * group, and dead ones in 2D through the spectator group. For the local player, the audio service
 * is also told its alive status. The state is applied once on client start from PlayerCharge and
 * then follows its death and revive events until the object is destroyed.
 */
using Game.Infrastructure.Core.Player.Charge;
using Game.Infrastructure.Core.Services.Audio;
using Game.Infrastructure.Injection;
using Mirror;
using UnityEngine;
using UnityEngine.Audio;

namespace Game.Infrastructure.Core.Player.Voice
{
    public class PlayerVoiceController : NetworkBehaviour
    {
        [SerializeField] private PlayerCharge _playerCharge;
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioMixerGroup _aliveVoiceChat;
        [SerializeField] private AudioMixerGroup _spectatorVoiceChat;
        [SerializeField] private AudioLowPassFilter _lowPassFilter;

        private IAudioService _audioService;

        public override void OnStartClient()
        {
            _audioService = ServiceLocator.G.Get<IAudioService>();

            // Applies the current state first because the events only report later changes.
            if (_playerCharge.IsDead)
            {
                PlayerDied();
            }
            else
            {
                PlayerAlive();
            }
            _playerCharge.ClientDead += PlayerDied;
            _playerCharge.ClientRevived += PlayerAlive;
        }

        public void SetIncomingVolume(float volumeMultiplier)
        {
            // The multiplier is assigned directly as volume, where Unity's range runs from 0 for
            // silent to 1 for full level.
            _audioSource.volume = volumeMultiplier;
        }

        public void SetMouthCovered(bool isCovered)
        {
            if (isCovered)
            {
                // An 800 Hz low-pass cutoff muffles the voice; disabling the filter restores the
                // full signal.
                _lowPassFilter.enabled = true;
                _lowPassFilter.cutoffFrequency = 800f;
            }
            else
            {
                _lowPassFilter.enabled = false;
            }
        }

        private void PlayerAlive()
        {
            // A blend of 1 makes the source fully 3D, so distance and direction affect what
            // listeners hear.
            _audioSource.spatialBlend = 1f; 
            _audioSource.outputAudioMixerGroup = _aliveVoiceChat;

            if (isLocalPlayer)
            {
                _audioService.SetAliveVoiceStatus(true);
            }
        }

        private void PlayerDied()
        {
            // A blend of 0 makes the source 2D, heard at the same level wherever the listener is.
            _audioSource.spatialBlend = 0f;
            _audioSource.outputAudioMixerGroup = _spectatorVoiceChat;

            if (isLocalPlayer)
            {
                _audioService.SetAliveVoiceStatus(false);
            }
        }

        private void OnDestroy()
        {
            _playerCharge.ClientDead -= PlayerDied;
            _playerCharge.ClientRevived -= PlayerAlive;
        }
    }
}
