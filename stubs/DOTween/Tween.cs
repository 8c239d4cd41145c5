// Stand-in for DOTween's Tween: a timed animation with ease, loops and a completion callback.
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal Ease EaseType;
        internal int Loops = 1;
        internal LoopType LoopKind = LoopType.Restart;
        internal TweenCallback Completed;
        internal bool Killed;
        internal bool Nested;

        // Frame steps of 0.02 s summed in floats fall just short of whole seconds, so a loop ends
        // within this much of its duration.
        private const float EndTolerance = 1e-4f;

        private float _elapsed;
        private int _completedLoops;
        private bool _done;

        /// <summary>Length of one loop in seconds.</summary>
        internal abstract float Duration { get; }

        /// <summary>Length of every loop together (an endless tween counts one loop).</summary>
        internal float FullDuration => Duration * Math.Max(Loops, 1);

        /// <summary>True when a target the tween animates has been destroyed.</summary>
        internal abstract bool TargetLost { get; }

        /// <summary>Shows the state at a position inside one loop (0..Duration), eased.</summary>
        internal abstract void Render(float loopPosition);

        /// <summary>Shows the state at a time from the start, loops included (nested tweens).</summary>
        internal void RenderAt(float time)
        {
            var duration = Duration;
            if (duration <= 0f)
            {
                Render(0f);
                return;
            }

            var loop = Math.Min((int)(time / duration), Math.Max(Loops, 1) - 1);
            RenderLoop(loop, Math.Min(time - loop * duration, duration));
        }

        /// <summary>Advances a playing tween by dt; returns false once it has finished.</summary>
        internal bool Advance(float dt)
        {
            if (_done)
            {
                return false;
            }

            var duration = Duration;
            _elapsed += dt;

            while (duration > 0f && _elapsed >= duration - EndTolerance && (Loops < 0 || _completedLoops + 1 < Loops))
            {
                RenderLoop(_completedLoops, duration);
                _completedLoops++;
                _elapsed -= duration;
            }

            if (duration > 0f && _elapsed < duration - EndTolerance)
            {
                RenderLoop(_completedLoops, _elapsed);
                return true;
            }

            RenderLoop(_completedLoops, duration);
            _done = true;

            try
            {
                Completed?.Invoke();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }

            return false;
        }

        private void RenderLoop(int loop, float position)
        {
            var backwards = LoopKind == LoopType.Yoyo && loop % 2 == 1;
            Render(backwards ? Duration - position : position);
        }
    }
}
