// Stand-in for DOTween's settings and control extensions (SetEase, SetLoops, OnComplete, Kill) and the CanvasGroup.DOFade shortcut.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            if (tween != null)
            {
                tween.EaseType = ease;
            }

            return tween;
        }

        /// <summary>Plays the tween this many times; -1 plays it forever.</summary>
        public static T SetLoops<T>(this T tween, int loops) where T : Tween => SetLoops(tween, loops, LoopType.Restart);

        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            if (tween != null)
            {
                tween.Loops = loops < 0 ? -1 : System.Math.Max(loops, 1);
                tween.LoopKind = loopType;
            }

            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            if (tween != null)
            {
                tween.Completed = action;
            }

            return tween;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is, without its completion callback.</summary>
        public static void Kill(this Tween tween)
        {
            if (tween == null)
            {
                return;
            }

            tween.Killed = true;
            DOTween.Remove(tween);
        }
    }

    public static class DOTweenModuleUI
    {
        /// <summary>Fades the group's alpha from its value when the tween starts to endValue.</summary>
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var tweener = new Tweener(target, () => target.alpha, value => target.alpha = value, endValue, duration);
            DOTween.Add(tweener);
            return tweener;
        }
    }
}
