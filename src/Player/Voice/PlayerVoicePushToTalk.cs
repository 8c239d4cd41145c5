/*
 * Push-to-talk gate for the voice chat microphone. While enabled, input stays muted except while
 * the talk key is held, and it mutes again _stopTalkDelay seconds after release. Pressing again
 * within the delay cancels the pending mute. Disabling the gate unmutes the microphone and cancels
 * any pending mute.
 */
using System.Collections;
using Game.Infrastructure.Core.Input;
using Game.Infrastructure.Injection;
using MetaVoiceChat;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Voice
{
    public class PlayerVoicePushToTalk : MonoBehaviour
    {
        [SerializeField] private MetaVc _input;

        [SerializeField] private float _stopTalkDelay = 0.5f;

        private bool _enabled;
        private IInputSystem _inputSystem;
        private Coroutine _stopTalkCoroutine;

        private void Start()
        {
            _inputSystem = ServiceLocator.G.Get<IInputSystem>();
            _inputSystem.VoiceTalkPerformed += StartTalk;
            _inputSystem.VoiceTalkFinished += StopTalk;
        }

        public void SetEnabled(bool isEnabled)
        {
            _enabled = isEnabled;
            // Turning push-to-talk on mutes the microphone at once, until the key is pressed.
            if (_enabled)
                _input.isInputMuted.Value = true;
            else
            {
                _input.isInputMuted.Value = false;
                ExitStopTalkCoroutine();
            }
        }

        private void StartTalk()
        {
            if (!_enabled) return;

            // Cancels a pending mute from an earlier release, so quick re-presses do not cut the
            // voice off.
            ExitStopTalkCoroutine();
            _input.isInputMuted.Value = false;
        }

        private void StopTalk()
        {
            if (!_enabled) return;

            _stopTalkCoroutine = StartCoroutine(StopTalkRoutine());
        }

        private IEnumerator StopTalkRoutine()
        {
            yield return new WaitForSeconds(_stopTalkDelay);
            _input.isInputMuted.Value = true;
            // Cleared here so ExitStopTalkCoroutine does not stop a coroutine that has already
            // finished.
            _stopTalkCoroutine = null;
        }

        private void ExitStopTalkCoroutine()
        {
            if (_stopTalkCoroutine == null) return;
            StopCoroutine(_stopTalkCoroutine);
            _stopTalkCoroutine = null;
        }

        private void OnDestroy()
        {
            _inputSystem.VoiceTalkPerformed -= StartTalk;
            _inputSystem.VoiceTalkFinished -= StopTalk;
        }
    }
}
