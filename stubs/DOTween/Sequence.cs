// Stand-in for DOTween's Sequence: tweens played one after another as one tween.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> _parts = new List<(float, Tween)>();
        private readonly Dictionary<Tween, float> _shownAt = new Dictionary<Tween, float>();
        private float _duration;

        internal Sequence()
        {
            EaseType = Ease.Linear;
        }

        internal override float Duration => _duration;

        internal override bool TargetLost
        {
            get
            {
                foreach (var (_, tween) in _parts)
                {
                    if (tween.TargetLost)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>Adds a tween to play after everything already in the sequence.</summary>
        public Sequence Append(Tween tween)
        {
            if (tween == null || tween == this || tween.Nested)
            {
                return this;
            }

            tween.Nested = true;
            DOTween.Remove(tween);
            _parts.Add((_duration, tween));
            _duration += tween.FullDuration;
            return this;
        }

        internal override void Render(float loopPosition)
        {
            var time = _duration > 0f ? Easing.Evaluate(EaseType, loopPosition / _duration) * _duration : 0f;

            // Parts not reached yet are rewound first (latest first), then the reached ones are
            // shown in order, so a later part on the same target has the last word.
            for (var i = _parts.Count - 1; i >= 0; i--)
            {
                var (start, tween) = _parts[i];
                if (time < start && _shownAt.ContainsKey(tween))
                {
                    Show(tween, 0f);
                }
            }

            foreach (var (start, tween) in _parts)
            {
                if (time >= start)
                {
                    Show(tween, System.Math.Min(time - start, tween.FullDuration));
                }
            }
        }

        private void Show(Tween tween, float localTime)
        {
            // A part is shown only when its own time changed, so finished parts do not overwrite
            // what the game sets afterwards.
            if (_shownAt.TryGetValue(tween, out var shown) && shown == localTime)
            {
                return;
            }

            _shownAt[tween] = localTime;
            tween.RenderAt(localTime);
        }
    }
}
