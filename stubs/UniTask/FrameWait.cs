// Stand-in for UniTask's player-loop timers: waits that end on the frame loop in game time.
using System;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Listens to the chosen pass of the frame loop from the first pass that starts after it was
    /// made; completes at the first one whose Time.time has reached start + duration, or cancels
    /// (OperationCanceledException for the awaiter) at the first one that finds the token
    /// cancelled.
    /// </summary>
    internal sealed class FrameWait
    {
        // Time.time is a float summed 0.02 at a time, so a due time can be missed by rounding.
        private const double Tolerance = 1e-4;

        private readonly UniTaskCompletion _completion = new UniTaskCompletion();
        private readonly PlayerLoopTiming _timing;
        private readonly double _dueTime;
        private readonly CancellationToken _token;
        private readonly Action _tick;

        private FrameWait(double seconds, PlayerLoopTiming timing, CancellationToken token)
        {
            _timing = timing;
            _dueTime = Time.time + seconds;
            _token = token;
            _tick = Tick;
        }

        public static UniTask Start(double seconds, PlayerLoopTiming timing, CancellationToken token)
        {
            var wait = new FrameWait(seconds, timing, token);
            if (token.IsCancellationRequested)
            {
                wait._completion.TrySetCanceled(token);
            }
            else
            {
                wait.Subscribe();
            }

            return new UniTask(wait._completion);
        }

        private void Tick()
        {
            if (_token.IsCancellationRequested)
            {
                Unsubscribe();
                _completion.TrySetCanceled(_token);
                return;
            }

            if (Time.time + Tolerance >= _dueTime)
            {
                Unsubscribe();
                _completion.TrySetResult();
            }
        }

        private void Subscribe()
        {
            if (_timing == PlayerLoopTiming.FixedUpdate)
            {
                Engine.FixedStepped += _tick;
            }
            else
            {
                Engine.Updating += _tick;
            }
        }

        private void Unsubscribe()
        {
            if (_timing == PlayerLoopTiming.FixedUpdate)
            {
                Engine.FixedStepped -= _tick;
            }
            else
            {
                Engine.Updating -= _tick;
            }
        }
    }
}
