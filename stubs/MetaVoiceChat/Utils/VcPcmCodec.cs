// Stand-in for MetaVoiceChat's voice encoder and decoder: frames as plain 16-bit little-endian PCM (not part of the library's API).
using System;

namespace MetaVoiceChat.Utils
{
    public static class VcPcmCodec
    {
        /// <summary>Two bytes a sample, clamped to -1..1 and scaled to a 16-bit integer.</summary>
        public static byte[] Encode(float[] samples)
        {
            var data = new byte[samples.Length * 2];
            for (var i = 0; i < samples.Length; i++)
            {
                var value = (short)Math.Round(Math.Clamp(samples[i], -1f, 1f) * short.MaxValue);
                data[2 * i] = (byte)value;
                data[2 * i + 1] = (byte)(value >> 8);
            }

            return data;
        }

        public static float[] Decode(ArraySegment<byte> data)
        {
            var samples = new float[data.Count / 2];
            for (var i = 0; i < samples.Length; i++)
            {
                var value = (short)(data[2 * i] | (data[2 * i + 1] << 8));
                samples[i] = value / (float)short.MaxValue;
            }

            return samples;
        }
    }
}
