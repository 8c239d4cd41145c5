/*
 * Plays facial emotions: each public method fires a named trigger through NetworkAnimator and then
 * fades an animator layer in, holds it, and fades it out. Only one fade runs at a time; a new
 * emotion stops the previous coroutine and restarts from whatever weight the layer has.
 */
using System.Collections;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Animations
{
    public class PlayerEmotionsAnimator : MonoBehaviour
    {
        [SerializeField] private NetworkAnimator _networkAnimator;
        /// <summary>
        /// Index of the layer whose weight is faded; index 0 is the base layer, so the default is
        /// the first layer above it.
        /// </summary>
        [SerializeField] private int _emotionLayerIndex = 1;
        /// <summary>
        /// Weight change per second; at 5 a full fade from 0 to 1 takes 0.2 s.
        /// </summary>
        [SerializeField] private float _transitionSpeed = 5f;
        [SerializeField] private float _durationEmotion = 3f;

        private readonly int _angryHash = Animator.StringToHash("ToAngry");
        private readonly int _crazyHash = Animator.StringToHash("ToCrazy");
        private readonly int _happyHash = Animator.StringToHash("ToHappy");
        private readonly int _sadHash = Animator.StringToHash("ToSad");
        private readonly int _scaredHash = Animator.StringToHash("ToScared");
        private readonly int _sleepyHash = Animator.StringToHash("ToSleepy");

        private Coroutine _weightCoroutine;

        [ContextMenu("Play Angry")]
        public void PlayAngry() => PlayEmotion(_angryHash, _durationEmotion);

        [ContextMenu("Play Crazy")]
        public void PlayCrazy() => PlayEmotion(_crazyHash, _durationEmotion);

        public void PlayHappy() => PlayEmotion(_happyHash, _durationEmotion);
        
        public void PlaySad() => PlayEmotion(_sadHash, _durationEmotion);
        
        public void PlayScared() => PlayEmotion(_scaredHash, _durationEmotion);
        
        public void PlaySleepy() => PlayEmotion(_sleepyHash, _durationEmotion);

        private void PlayEmotion(int triggerHash, float duration)
        {
            _networkAnimator.SetTrigger(triggerHash);

            if (_weightCoroutine != null)
            {
                StopCoroutine(_weightCoroutine);
            }

            // Restarting rather than queueing means a second emotion during the hold resets the
            // hold timer.
            _weightCoroutine = StartCoroutine(HandleEmotionWeight(duration));
        }

        private IEnumerator HandleEmotionWeight(float duration)
        {
            Animator animator = _networkAnimator.animator;

            while (animator.GetLayerWeight(_emotionLayerIndex) < 1f)
            {
                float newWeight = Mathf.MoveTowards(animator.GetLayerWeight(_emotionLayerIndex), 1f, Time.deltaTime * _transitionSpeed);
                animator.SetLayerWeight(_emotionLayerIndex, newWeight);
                yield return null;
            }
            
            // Pins the weight to exactly 1 before the hold, then after duration seconds fades back
            // down at the same rate.
            animator.SetLayerWeight(_emotionLayerIndex, 1f);

            yield return new WaitForSeconds(duration);

            while (animator.GetLayerWeight(_emotionLayerIndex) > 0f)
            {
                float newWeight = Mathf.MoveTowards(animator.GetLayerWeight(_emotionLayerIndex), 0f, Time.deltaTime * _transitionSpeed);
                animator.SetLayerWeight(_emotionLayerIndex, newWeight);
                yield return null;
            }
            
            animator.SetLayerWeight(_emotionLayerIndex, 0f);
            // Cleared so PlayEmotion skips StopCoroutine once the fade has finished.
            _weightCoroutine = null;
        }
    }
}
