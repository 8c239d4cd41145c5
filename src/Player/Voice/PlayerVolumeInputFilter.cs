/*
 * Voice input filter that multiplies every sample by the multiplier set through ChangeVolume.
 */
using MetaVoiceChat.Input;

namespace Game.Infrastructure.Core.Player.Voice
{
    public class PlayerVolumeInputFilter : VcInputFilter
    {
        private float _volumeMultiplier;
        protected override void Filter(int index, ref float[] samples)
        {
            if (samples == null)
                return;

            // A multiplier of about 1 leaves samples untouched. Any other value, including the
            // default 0 before ChangeVolume runs, scales every sample.
            if (UnityEngine.Mathf.Approximately(_volumeMultiplier, 1f))
                return;

            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] *= _volumeMultiplier;
            }
        }

        public void ChangeVolume(float volumeMultiplier)
        {
            _volumeMultiplier = volumeMultiplier;
        }
    }
}
