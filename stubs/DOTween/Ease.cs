// Stand-in for DOTween's Ease and LoopType enums, with the easing formulas.
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public delegate void TweenCallback();

    internal static class Easing
    {
        /// <summary>Maps linear progress t (0..1) to eased progress.</summary>
        public static float Evaluate(Ease ease, float t)
        {
            t = Mathf.Clamp01(t);

            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return t * (2f - t);
                default:
                    return t;
            }
        }
    }
}
