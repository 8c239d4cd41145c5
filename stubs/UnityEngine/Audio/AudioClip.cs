// Stand-in for Unity's AudioClip: a named length of samples, silent unless given data.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int _lengthSamples;
        private int _channels;
        private int _frequency;
        private float[] _data;

        private AudioClip()
        {
        }

        /// <summary>Seconds: lengthSamples / frequency.</summary>
        public float length => (float)_lengthSamples / _frequency;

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
                _channels = channels,
                _frequency = frequency
            };
        }

        /// <summary>Writes interleaved samples from offsetSamples on, wrapping at the clip's end.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            _data ??= new float[_lengthSamples * _channels];

            for (int i = 0; i < data.Length; i++)
            {
                _data[((offsetSamples * _channels) + i) % _data.Length] = data[i];
            }

            return true;
        }

        internal int Frequency => _frequency;

        /// <summary>The sample of one channel at a frame, wrapping at the clip's end; 0 without data.</summary>
        internal float SampleAt(int frame, int channel)
        {
            if (_data == null || frame < 0 || channel < 0 || channel >= _channels)
            {
                return 0f;
            }

            return _data[((frame % _lengthSamples) * _channels) + channel];
        }
    }
}
