// Stand-in for DOTween's DOTween class: makes sequences and plays every active tween in game time.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> _active = new List<Tween>();
        private static bool _hooked;

        public static Sequence Sequence()
        {
            var sequence = new DG.Tweening.Sequence();
            Add(sequence);
            return sequence;
        }

        internal static void Add(Tween tween)
        {
            if (!_hooked)
            {
                Engine.Updating += Update;
                _hooked = true;
            }

            _active.Add(tween);
        }

        internal static void Remove(Tween tween) => _active.Remove(tween);

        /// <summary>Advances every playing tween by one frame; a tween starts on the frame after it is made.</summary>
        private static void Update()
        {
            foreach (var tween in _active.ToArray())
            {
                if (!_active.Contains(tween))
                {
                    continue;
                }

                if (tween.Killed || tween.TargetLost)
                {
                    _active.Remove(tween);
                    continue;
                }

                if (!tween.Advance(Time.deltaTime))
                {
                    _active.Remove(tween);
                }
            }
        }
    }
}
