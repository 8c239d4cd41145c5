// Stand-in for MetaVoiceChat's MetaVc: the voice chat of one player, with its input mute and the frames it sends.
using System;
using MetaVoiceChat.Utils;
using UnityEngine;

namespace MetaVoiceChat
{
    public class MetaVc : MonoBehaviour
    {
        /// <summary>While true, captured frames are not sent.</summary>
        public ReactiveProperty<bool> isInputMuted { get; } = new ReactiveProperty<bool>(false);

        /// <summary>
        /// The sending hook (not part of the library's API): raised for every frame sent, with its
        /// index, its timestamp in game seconds and its data (VcPcmCodec-encoded samples).
        /// </summary>
        public event Action<int, double, ArraySegment<byte>> FrameSent;

        internal void Send(int index, float[] samples)
        {
            var peak = 0f;
            foreach (var sample in samples)
            {
                peak = Math.Max(peak, Math.Abs(sample));
            }

            Console.WriteLine($"[Voice] {gameObject.name} sends frame: level {peak.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}");
            FrameSent?.Invoke(index, Time.time, new ArraySegment<byte>(VcPcmCodec.Encode(samples)));
        }
    }
}
