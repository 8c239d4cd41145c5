// Stand-in for DOTween's Tweener: animates one float value of a target from its start value.
using System;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public class Tweener : Tween
    {
        private readonly Object _target;
        private readonly Func<float> _getter;
        private readonly Action<float> _setter;
        private readonly float _endValue;
        private readonly float _duration;
        private float _startValue;
        private bool _started;

        internal Tweener(Object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            _target = target;
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _duration = Math.Max(duration, 0f);
            EaseType = Ease.OutQuad;
        }

        internal override float Duration => _duration;

        internal override bool TargetLost => _target == null;

        internal override void Render(float loopPosition)
        {
            if (TargetLost)
            {
                return;
            }

            // The start value is read the first time the tween shows anything, i.e. when it starts
            // playing (for a nested tween: when its sequence reaches it).
            if (!_started)
            {
                _startValue = _getter();
                _started = true;
            }

            var t = _duration > 0f ? loopPosition / _duration : 1f;
            var eased = Easing.Evaluate(EaseType, t);
            _setter(_startValue + (_endValue - _startValue) * eased);
        }
    }
}
