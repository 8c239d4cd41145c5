// Stand-in for Unity's Random.
using System;

namespace UnityEngine
{
    // One xorshift128 sequence shared by the whole game; starts from a fixed seed so runs repeat.
    public static class Random
    {
        private static uint _s0;
        private static uint _s1;
        private static uint _s2;
        private static uint _s3;

        static Random()
        {
            InitState(0);
        }

        public static void InitState(int seed)
        {
            unchecked
            {
                // Spread the seed over the four words; the state must not be all zero.
                var s = (uint)seed;
                _s0 = s;
                _s1 = s * 1812433253u + 1u;
                _s2 = _s1 * 1812433253u + 1u;
                _s3 = _s2 * 1812433253u + 1u;
                if ((_s0 | _s1 | _s2 | _s3) == 0u)
                {
                    _s3 = 1u;
                }
            }
        }

        private static uint NextUInt()
        {
            unchecked
            {
                var t = _s0 ^ (_s0 << 11);
                _s0 = _s1;
                _s1 = _s2;
                _s2 = _s3;
                _s3 = _s3 ^ (_s3 >> 19) ^ t ^ (t >> 8);
                return _s3;
            }
        }

        // 0..1, both ends included.
        public static float value => (float)(NextUInt() / (double)uint.MaxValue);

        // min..max, both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // min..max-1; min itself when max is not above min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            var span = (uint)(maxExclusive - minInclusive);
            return (int)(minInclusive + NextUInt() % span);
        }
    }
}
