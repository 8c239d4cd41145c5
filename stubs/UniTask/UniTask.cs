// Stand-in for UniTask's UniTask: an awaitable without a result, completed on the frame loop.
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        // Null means already completed successfully.
        private readonly UniTaskCompletion _completion;

        internal UniTask(UniTaskCompletion completion)
        {
            _completion = completion;
        }

        /// <summary>Completes at the first Update pass at least the given time later in game time.</summary>
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            return FrameWait.Start(millisecondsDelay / 1000.0, delayTiming, cancellationToken);
        }

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            return FrameWait.Start(delayTimeSpan.TotalSeconds, delayTiming, cancellationToken);
        }

        public static UniTask WaitForSeconds(float duration, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            return FrameWait.Start(duration, delayTiming, cancellationToken);
        }

        /// <summary>Completes at the next Update pass (the next frame's when called from one).</summary>
        public static UniTask Yield()
        {
            return FrameWait.Start(0, PlayerLoopTiming.Update, CancellationToken.None);
        }

        /// <summary>Completes at the next fixed step.</summary>
        public static UniTask WaitForFixedUpdate(CancellationToken cancellationToken = default)
        {
            return FrameWait.Start(0, PlayerLoopTiming.FixedUpdate, cancellationToken);
        }

        /// <summary>Runs to completion unobserved; an exception it ends with is printed.</summary>
        public void Forget()
        {
            UniTaskCompletion completion = _completion;
            if (completion == null)
            {
                return;
            }

            completion.OnCompleted(() => UniTaskLog.Unobserved(completion.Exception));
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter(_completion);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTaskCompletion _completion;

            internal Awaiter(UniTaskCompletion completion)
            {
                _completion = completion;
            }

            public bool IsCompleted => _completion == null || _completion.IsCompleted;

            public void GetResult()
            {
                _completion?.ThrowIfFailed();
            }

            public void OnCompleted(Action continuation)
            {
                if (_completion == null)
                {
                    continuation();
                    return;
                }

                _completion.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }
    }
}
