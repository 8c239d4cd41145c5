// Stand-in for Unity's AudioClip: a named length of samples (no data).
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int _lengthSamples;
        private int _frequency;

        private AudioClip()
        {
        }

        /// <summary>Seconds: lengthSamples / frequency.</summary>
        public float length => (float)_lengthSamples / _frequency;

        /// <summary>
        /// Channels and stream are dropped, so unlike Unity's clip this one has no channels value.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0)
            {
                throw new ArgumentException("An AudioClip needs a positive length, channel count and frequency.");
            }

            return new AudioClip
            {
                name = name,
                _lengthSamples = lengthSamples,
                _frequency = frequency
            };
        }
    }
}
