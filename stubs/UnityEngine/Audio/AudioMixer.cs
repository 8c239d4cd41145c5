// Stand-in for Unity's AudioMixer, AudioMixerGroup and AudioMixerSnapshot: recorders of floats and snapshots.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        /// <summary>Not Unity's: the example builds mixer assets in code.</summary>
        public AudioMixer(string name)
        {
            this.name = name;
        }

        public bool SetFloat(string name, float value)
        {
            _floats[name] = value;
            Console.WriteLine($"[Audio] {this.name} sets {name} to {value.ToString("F2", CultureInfo.InvariantCulture)}");
            return true;
        }

        public bool GetFloat(string name, out float value) => _floats.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        /// <summary>Not Unity's: the example builds mixer assets in code.</summary>
        public AudioMixerGroup(AudioMixer audioMixer, string name)
        {
            this.audioMixer = audioMixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; }
    }

    public class AudioMixerSnapshot : Object
    {
        /// <summary>Not Unity's: the example builds mixer assets in code.</summary>
        public AudioMixerSnapshot(AudioMixer audioMixer, string name)
        {
            this.audioMixer = audioMixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; }

        public void TransitionTo(float timeToReach)
        {
            string seconds = timeToReach.ToString("0.##", CultureInfo.InvariantCulture);
            Console.WriteLine($"[Audio] {audioMixer.name} transitions to {name} over {seconds}s");
        }
    }
}
