// Stand-in for Unity's AnimationCurve.
using System;

namespace UnityEngine
{
    // Keys sorted by time; cubic Hermite between keys, held at the first and last key's value
    // outside them.
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] _keys;

        public AnimationCurve()
        {
            _keys = Array.Empty<Keyframe>();
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // A copy: changing the returned array does not change the curve; assign it back.
        public Keyframe[] keys
        {
            get => _keys == null ? Array.Empty<Keyframe>() : (Keyframe[])_keys.Clone();
            set
            {
                var sorted = value == null ? Array.Empty<Keyframe>() : (Keyframe[])value.Clone();
                Array.Sort(sorted, (p, q) => p.time.CompareTo(q.time));
                _keys = sorted;
            }
        }

        public int length => _keys?.Length ?? 0;

        public Keyframe this[int index] => _keys[index];

        public float Evaluate(float time)
        {
            if (_keys == null || _keys.Length == 0)
            {
                return 0f;
            }
            var first = _keys[0];
            var last = _keys[_keys.Length - 1];
            if (_keys.Length == 1 || time <= first.time)
            {
                return first.value;
            }
            if (time >= last.time)
            {
                return last.value;
            }
            for (var i = 0; i < _keys.Length - 1; i++)
            {
                var k0 = _keys[i];
                var k1 = _keys[i + 1];
                if (time < k1.time)
                {
                    return Hermite(k0, k1, time);
                }
            }
            return last.value;
        }

        private static float Hermite(Keyframe k0, Keyframe k1, float time)
        {
            var dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            // An infinite tangent makes the segment a step that holds the left key's value.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            var s = (time - k0.time) / dt;
            var s2 = s * s;
            var s3 = s2 * s;
            var h00 = 2f * s3 - 3f * s2 + 1f;
            var h10 = s3 - 2f * s2 + s;
            var h01 = -2f * s3 + 3f * s2;
            var h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
