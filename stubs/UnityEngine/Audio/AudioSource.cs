// Stand-in for Unity's AudioSource: records and prints what it plays, in game time.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private bool _loop;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private float _spatialBlend;
        [SerializeField] private AudioMixerGroup _outputAudioMixerGroup;
        [SerializeField] private bool _playOnAwake = true;

        private bool _playing;
        private float _playStartTime;

        public AudioClip clip
        {
            get => _clip;
            set => _clip = value;
        }

        public bool loop
        {
            get => _loop;
            set => _loop = value;
        }

        public float volume
        {
            get => _volume;
            set => _volume = Mathf.Clamp01(value);
        }

        public float spatialBlend
        {
            get => _spatialBlend;
            set => _spatialBlend = Mathf.Clamp01(value);
        }

        public AudioMixerGroup outputAudioMixerGroup
        {
            get => _outputAudioMixerGroup;
            set
            {
                if (value != _outputAudioMixerGroup)
                    Console.WriteLine($"[Audio] {gameObject.name} outputs to {value?.name}");
                _outputAudioMixerGroup = value;
            }
        }

        public bool playOnAwake
        {
            get => _playOnAwake;
            set => _playOnAwake = value;
        }

        /// <summary>True from Play until Stop, disabling, or the clip's end in game time (never ends when looping).</summary>
        public bool isPlaying =>
            _playing && _clip != null && (_loop || Time.time < _playStartTime + _clip.length);

        public void Play()
        {
            if (_clip == null || !CanPlay(_clip))
            {
                return;
            }

            _playing = true;
            _playStartTime = Time.time;
            // Only prints a line and makes no sound, unlike Unity.
            Record(_clip, _volume, _loop ? " (loop)" : "");
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !CanPlay(clip))
            {
                return;
            }

            Record(clip, _volume * volumeScale, " (one shot)");
        }

        public void Stop()
        {
            if (isPlaying)
            {
                Console.WriteLine($"[Audio] {gameObject.name} stops {_clip.name}");
            }

            _playing = false;
        }

        /// <summary>No clip or voice data reaches the stand-in, so the output is silence.</summary>
        public void GetOutputData(float[] samples, int channel) => Array.Clear(samples);

        private bool CanPlay(AudioClip clip)
        {
            if (isActiveAndEnabled)
            {
                return true;
            }

            Console.WriteLine($"[Audio] {gameObject.name} is disabled and does not play {clip.name}");
            return false;
        }

        private void Record(AudioClip clip, float volume, string kind)
        {
            string level = volume == 1f ? "" : " at volume " + volume.ToString("0.##", CultureInfo.InvariantCulture);
            Console.WriteLine($"[Audio] {gameObject.name} plays {clip.name}{kind}{level}");
        }

        private void OnEnable()
        {
            if (_playOnAwake && _clip != null)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }
    }
}
