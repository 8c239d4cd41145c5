/*
 * Registers the audio operations with the service locator as an IService, so callers can play
 * sounds and set volumes without depending on the MonoBehaviour.
 */
using Game.Infrastructure.Injection.ServiceLocator;
using UnityEngine;

namespace Game.Infrastructure.Core.Services.Audio
{
    public interface IAudioService : IService
    {
        /// <summary>
        /// The position takes effect because pooled effect sources are fully 3D.
        /// </summary>
        void PlaySfx(AudioClip clip, Vector3 position);
        void PlayMusic(AudioClip clip, bool loop = true);
        void StopMusic();
        void SetMasterVolume(float sliderValue);
        void SetMusicVolume(float sliderValue);
        void SetSfxVolume(float sliderValue);
        void SetVoiceChatVolume(float sliderValue);
        void SetAliveVoiceStatus(bool isAlive);
    }
}
