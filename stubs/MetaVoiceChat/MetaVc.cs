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

        internal void Send(float[] samples)
        {
            var peak = 0f;
            foreach (var sample in samples)
            {
                peak = Math.Max(peak, Math.Abs(sample));
            }

            Console.WriteLine($"[Voice] {gameObject.name} sends frame: level {peak.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}");
        }
    }
}
