/*
 * Moves fish jaw bones to follow the loudness of an audio source, on copies not owned by the local
 * player. Each frame it measures RMS volume, gates and scales it, smooths it into a weight, and
 * blends every jaw between its closed and open rotations.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Animations
{
    public class PlayerMouthAnimator : NetworkBehaviour
    {
        [SerializeField] private List<FishJawConfig> _fishJaws = new();
        
        [SerializeField] private float _sensitivity = 15f;
        [SerializeField] private float _smoothness = 20f;
        [SerializeField] private float _threshold = 0.005f;

        [SerializeField] private AudioSource _audioSource;

        private float[] _samples = new float[256];
        private float _currentWeight;

        private void LateUpdate()
        {
            if (isLocalPlayer || _fishJaws.Count == 0)
            {
                return;
            }
            
            float targetValue = 0f;

            if (_audioSource != null && _audioSource.isPlaying)
            {
                targetValue = GetAudioSourceVolume();
            }

            if (targetValue < _threshold)
            {
                targetValue = 0f;
            }
            else
            {
                // Volume at or above the threshold is scaled and capped at 1: an RMS of 0.03 at
                // sensitivity 15 gives 0.45.
                targetValue = Mathf.Clamp01(targetValue * _sensitivity);
            }

            // Moves a fraction of the gap each frame; at 60 fps and smoothness 20 that is about a
            // third.
            _currentWeight = Mathf.Lerp(_currentWeight, targetValue, Time.deltaTime * _smoothness);

            foreach (FishJawConfig fishJaw in _fishJaws)
            {
                if (fishJaw.JawBone != null)
                {
                    fishJaw.JawBone.localEulerAngles = Vector3.Lerp(fishJaw.ClosedRotation, fishJaw.OpenRotation, _currentWeight);
                }
            }
        }

        private float GetAudioSourceVolume()
        {
            _audioSource.GetOutputData(_samples, 0);
        
            float sum = 0f;
        
            for (int i = 0; i < _samples.Length; i++)
            {
                sum += _samples[i] * _samples[i];
            }

            // Root mean square of the 256 samples from channel 0.
            return Mathf.Sqrt(sum / _samples.Length);
        }
    }
}
