/*
 * Plays one-shot 3D sound effects from a fixed pool of hidden AudioSources, plays a single music
 * track, and drives an AudioMixer. Awake builds the pool before any other call can use it. PlaySfx
 * takes a source from the queue, plays the clip, and puts the source back once the clip's length
 * has passed. The volume setters turn a 0–1 slider value into decibels for named mixer parameters.
 * SetAliveVoiceStatus blends between two mixer snapshots.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Game.Infrastructure.Injection.ServiceLocator;
using UnityEngine;
using UnityEngine.Audio;

namespace Game.Infrastructure.Core.Services.Audio
{
    public class AudioService : MonoBehaviour, IAudioService
    {
        /// <summary>
        /// Mixer whose exposed parameters "MasterVolume", "MusicVolume", "SFXVolume" and
        /// "VoiceChatVolume" are written by SetVolume.
        /// </summary>
        [SerializeField] private AudioMixer _audioMixer;
        [SerializeField] private AudioMixerGroup _sfxGroup;
        [SerializeField] private AudioMixerSnapshot _aliveSnapshot;
        [SerializeField] private AudioMixerSnapshot _deadSnapshot;
        /// <summary>
        /// Read once in Awake. It caps how many effects can sound at the same time.
        /// </summary>
        [SerializeField] private int _poolSize = 15;
        [SerializeField] private AudioSource _musicSource;
        
        /// <summary>
        /// Holds the idle, inactive sources. A source is out of the queue while it plays and is
        /// enqueued again when its clip ends.
        /// </summary>
        private readonly Queue<AudioSource> _sfxPool = new Queue<AudioSource>();

        private void Awake()
        {
            InitializeSfxPool();
        }
        
        /// <summary>
        /// When the pool is empty the request is dropped with no sound, so more than _poolSize
        /// overlapping effects are not queued.
        /// </summary>
        public async void PlaySfx(AudioClip clip, Vector3 position)
        {
            if (clip == null || _sfxPool.Count == 0) return;

            AudioSource source = _sfxPool.Dequeue();
            source.transform.position = position;
            source.clip = clip;
            source.gameObject.SetActive(true);
            source.Play();
            
            // The wait is truncated to whole milliseconds, e.g. a 1.2345 s clip waits 1234 ms
            // before the source returns to the pool.
            await UniTask.Delay((int)(clip.length * 1000)); 

            // Unity's overloaded null check is true for a destroyed object, so a source destroyed
            // during the wait is not put back in the pool.
            if (source != null && source.gameObject != null)
            {
                source.Stop();
                source.gameObject.SetActive(false);
                _sfxPool.Enqueue(source);
            }
        }

        /// <summary>
        /// Uses one dedicated source, so a new clip replaces the one playing. A null clip leaves
        /// the current music unchanged.
        /// </summary>
        public void PlayMusic(AudioClip clip, bool loop = true)
        {
            if (clip == null) return;
            _musicSource.clip = clip;
            _musicSource.loop = loop;
            _musicSource.Play();
        }

        public void StopMusic() => _musicSource.Stop();

        public void SetMasterVolume(float sliderValue)  => SetVolume("MasterVolume", sliderValue);

        public void SetMusicVolume(float sliderValue)  => SetVolume("MusicVolume", sliderValue);

        public void SetSfxVolume(float sliderValue) => SetVolume("SFXVolume", sliderValue);

        public void SetVoiceChatVolume(float sliderValue) => SetVolume("VoiceChatVolume", sliderValue);
        
        public void SetAliveVoiceStatus(bool isAlive)
        {
            // Moving back to the alive snapshot takes 0.5 s. Moving to the dead snapshot takes 1
            // s.
            if (isAlive)
                _aliveSnapshot.TransitionTo(.5f);
            else
                _deadSnapshot.TransitionTo(1f);
        }
        
        private void SetVolume(string name, float value)
        {
            // Maps a linear slider to decibels: 1 gives 0 dB, 0.5 gives about -6 dB, and 0 is
            // clamped to 0.0001, which gives -80 dB. Values above 1 are held at 0 dB.
            float dbValue = Mathf.Log10(Mathf.Clamp(value, 0.0001f, 1f)) * 20f;
            _audioMixer.SetFloat(name, dbValue);
        }
        
        private void InitializeSfxPool()
        {
            for (int i = 0; i < _poolSize; i++)
            {
                var go = new GameObject($"SFX_Source_{i}");
                go.transform.SetParent(transform);
                var source = go.AddComponent<AudioSource>();
                
                // A spatial blend of 1 makes each effect fully 3D, so the position passed to
                // PlaySfx sets where it is heard.
                source.spatialBlend = 1;
                source.outputAudioMixerGroup = _sfxGroup;
                source.playOnAwake = false;
                
                // Sources begin inactive and are only enabled while a clip plays.
                go.SetActive(false);
                _sfxPool.Enqueue(source);
            }
        }
    }
}
