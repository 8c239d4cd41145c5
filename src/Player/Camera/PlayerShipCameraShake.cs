/*
 * Shakes the player camera when the ship starts: it drives the Perlin noise channel's amplitude
 * and frequency from two curves over elapsed seconds, then sets both to zero.
 */
using Cysharp.Threading.Tasks;
using Game.Infrastructure.Core.Ship;
using Unity.Cinemachine;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Camera
{
    public class PlayerShipCameraShake : MonoBehaviour
    {
        [SerializeField] private CinemachineBasicMultiChannelPerlin _channelPerlin;
        [SerializeField] private AnimationCurve _amplitudeGain;
        [SerializeField] private AnimationCurve _frequencyGain;

        private void Start()
        {
            Ship.Ship.ClientShipStarted += OnShipStarted;
        }

        private async void OnShipStarted(float time)
        {
            var timer = 0f;
            // The shake lasts 3 s longer than the given time, so 5 gives about 8 s. The curves are
            // sampled in seconds, not normalized time.
            time += 3f;
            while (timer < time)
            {
                timer += Time.deltaTime;
                _channelPerlin.AmplitudeGain = _amplitudeGain.Evaluate(timer);
                _channelPerlin.FrequencyGain = _frequencyGain.Evaluate(timer);
                // Waits one frame per pass, so the gains update once each frame.
                await UniTask.Yield();
            }

            _channelPerlin.AmplitudeGain = 0f;
            _channelPerlin.FrequencyGain = 0f;
        }

        private void OnDestroy()
        {
            Ship.Ship.ClientShipStarted -= OnShipStarted;
        }
    }
}
