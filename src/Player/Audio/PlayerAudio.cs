/*
 * Plays footstep and suit-noise sounds for the locally controlled player and repeats them on other
 * clients. Each frame Update calls HandleFootSteps, which only counts time while the movement
 * context is in its walking or running state. Halfway through each step interval it plays a suit
 * noise, and at the full interval it plays a footstep. Each sound picks a clip index that avoids
 * the two most recent picks and plays it on the local audio source at once. It then sends that
 * index through a server Command, which rebroadcasts it by ClientRpc, and the owning client skips
 * the rebroadcast.
 */
using Game.Infrastructure.Core.Player.Movement;
using Game.Infrastructure.Core.Player.Movement.States;
using Mirror;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Game.Infrastructure.Core.Player.Audio
{
    public class PlayerAudio : NetworkBehaviour
    {
        [SerializeField] private AudioSource _audioSourceLeftFoot;
        [SerializeField] private AudioSource _audioSourceRightFoot;
        [SerializeField] private AudioSource _audioSourceNoiseSuit;
        
        [SerializeField] private List<AudioClip> _footStepsClips;
        [SerializeField] private List<AudioClip> _footStepsRunClips;
        [SerializeField] private List<AudioClip> _noiseSuitClips;

        [SerializeField] private PlayerMovement _playerMovement;
        
        [SerializeField] private float _stepWalkInterval = 0.45f;
        [SerializeField] private float _stepRunInterval = 0.3f;
        
        private PlayerMovementContext _playerMovementContext;
        
        /// <summary>
        /// The two most recent footstep picks, shared by the walk and run lists. -1 matches no
        /// index, so the first picks are unrestricted. Despite the names, the _previous field holds
        /// the newest pick and the _last field holds the one before it; the suit-noise pair works
        /// the same way.
        /// </summary>
        private int _lastFootStepClipIndex = -1;
        private int _previousFootStepClipIndex = -1;
        private int _lastNoiseSuitClipIndex = -1;
        private int _previousNoiseSuitClipIndex = -1;
        
        /// <summary>
        /// Seconds since the current step began. _noiseSuitPlayed makes the suit noise fire once
        /// per step, and _playSoundLeftFoot alternates the two foot sources; it starts false, so
        /// the first step plays on the right foot.
        /// </summary>
        private float _stepTimer;
        private bool _noiseSuitPlayed;
        private bool _playSoundLeftFoot;

        private void Start()
        {
            _playerMovementContext = _playerMovement.Context;
        }

        private void Update()
        {
            if (!isLocalPlayer) return;
            HandleFootSteps();
        }

        private void HandleFootSteps()
        {
            if (!_playerMovement.IsEnabled) return;
            
            float stepInterval;
            bool isRunning = false;

            if (_playerMovementContext.CurrentState == _playerMovementContext.WalkingState)
            {
                stepInterval = _stepWalkInterval;
            }
            else if (_playerMovementContext.CurrentState == _playerMovementContext.RunningState)
            {
                stepInterval = _stepRunInterval;
                isRunning = true;
            }
            else
            {
                // Any state other than walking or running clears the step. The first step after
                // moving again waits a full interval before it sounds.
                _stepTimer = 0f;
                _noiseSuitPlayed = false;
                return;
            }

            _stepTimer += Time.deltaTime;

            // With the default walk interval of 0.45 s, the suit noise sounds at 0.225 s and the
            // footstep at 0.45 s. Running uses 0.15 s and 0.3 s.
            var noiseSuitThreshold = stepInterval / 2f;

            if (!_noiseSuitPlayed && _stepTimer >= noiseSuitThreshold)
            {
                _noiseSuitPlayed = true;
                PlayNoiseSuit();
            }

            if (_stepTimer < stepInterval) return;

            // The timer restarts at zero rather than subtracting the interval, so time past the
            // interval in the frame that crossed it is dropped.
            _stepTimer = 0f;
            _noiseSuitPlayed = false;

            PlayFootstep(isRunning);
        }

        private void PlayFootstep(bool isRunning)
        {
            var clips = isRunning ? _footStepsRunClips : _footStepsClips;
            var clipIndex = GetRandomClipIndex(clips, _lastFootStepClipIndex, _previousFootStepClipIndex);

            // Shifts the history: the older pick drops out and the new pick becomes the newest.
            _lastFootStepClipIndex = _previousFootStepClipIndex;
            _previousFootStepClipIndex = clipIndex;

            var playLeftFoot = _playSoundLeftFoot;
            _playSoundLeftFoot = !_playSoundLeftFoot;
            
            // Plays here at once instead of waiting for the network round trip; the Rpc handlers
            // skip the local player so the sound is not doubled.
            PlayFootstepLocal(clipIndex, playLeftFoot, isRunning);
            CmdPlayFootstep(clipIndex, playLeftFoot, isRunning);
        }

        private void PlayNoiseSuit()
        {
            var clipIndex = GetRandomClipIndex(_noiseSuitClips, _lastNoiseSuitClipIndex, _previousNoiseSuitClipIndex);

            _lastNoiseSuitClipIndex = _previousNoiseSuitClipIndex;
            _previousNoiseSuitClipIndex = clipIndex;

            PlayNoiseSuitLocal(clipIndex);
            CmdPlayNoiseSuit(clipIndex);
        }

        private void PlayFootstepLocal(int clipIndex, bool playLeftFoot, bool isRunning)
        {
            var clips = isRunning ? _footStepsRunClips : _footStepsClips;
            if (playLeftFoot)
            {
                _audioSourceLeftFoot.PlayOneShot(clips[clipIndex]);
            }
            else
            {
                _audioSourceRightFoot.PlayOneShot(clips[clipIndex]);
            }
        }

        private void PlayNoiseSuitLocal(int clipIndex)
        {
            _audioSourceNoiseSuit.PlayOneShot(_noiseSuitClips[clipIndex]);
        }

        private int GetRandomClipIndex(List<AudioClip> clips, int lastClipIndex, int previousClipIndex)
        {
            // With two clips or fewer, any index may repeat. Excluding two recent picks could
            // leave nothing to choose, and the loop below would never end.
            if (clips.Count <= 2)
            {
                return Random.Range(0, clips.Count);
            }

            int newIndex;
            do
            {
                newIndex = Random.Range(0, clips.Count);
            } while (newIndex == lastClipIndex || newIndex == previousClipIndex);

            return newIndex;
        }
        
        [Command]
        private void CmdPlayFootstep(int clipIndex, bool playLeftFoot, bool isRunning)
        {
            // Runs on the server and relays the same index, foot and list choice to clients, so
            // each client plays the identical clip on the same foot.
            RpcPlayFootstep(clipIndex, playLeftFoot, isRunning);
        }

        [ClientRpc]
        private void RpcPlayFootstep(int clipIndex, bool playLeftFoot, bool isRunning)
        {
            if (isLocalPlayer) return;
            PlayFootstepLocal(clipIndex, playLeftFoot, isRunning);
        }

        [Command]
        private void CmdPlayNoiseSuit(int clipIndex)
        {
            RpcPlayNoiseSuit(clipIndex);
        }

        [ClientRpc]
        private void RpcPlayNoiseSuit(int clipIndex)
        {
            if (isLocalPlayer) return;
            PlayNoiseSuitLocal(clipIndex);
        }
    }
}
