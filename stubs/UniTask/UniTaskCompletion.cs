// Stand-in for UniTask's completion sources: the one-shot result a UniTask waits on.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    internal enum UniTaskStatus
    {
        Pending,
        Succeeded,
        Faulted,
        Canceled
    }

    /// <summary>
    /// Completes once; continuations run synchronously on the completing call, so awaiting code
    /// resumes inside the frame loop.
    /// </summary>
    internal class UniTaskCompletion
    {
        private Action _continuation;
        private ExceptionDispatchInfo _exception;
        private Action _moveNext;

        public UniTaskStatus Status { get; private set; }

        public bool IsCompleted => Status != UniTaskStatus.Pending;

        public void TrySetResult()
        {
            if (Status != UniTaskStatus.Pending)
            {
                return;
            }

            Status = UniTaskStatus.Succeeded;
            RunContinuation();
        }

        public void TrySetException(Exception exception)
        {
            if (Status != UniTaskStatus.Pending)
            {
                return;
            }

            Status = exception is OperationCanceledException ? UniTaskStatus.Canceled : UniTaskStatus.Faulted;
            _exception = ExceptionDispatchInfo.Capture(exception);
            RunContinuation();
        }

        public void TrySetCanceled(CancellationToken token)
        {
            TrySetException(new OperationCanceledException(token));
        }

        public void OnCompleted(Action continuation)
        {
            if (Status != UniTaskStatus.Pending)
            {
                continuation();
                return;
            }

            _continuation += continuation;
        }

        /// <summary>Throws the stored exception (OperationCanceledException when canceled).</summary>
        public void ThrowIfFailed()
        {
            if (Status == UniTaskStatus.Pending)
            {
                throw new InvalidOperationException("UniTask is not completed yet.");
            }

            _exception?.Throw();
        }

        public Exception Exception => _exception?.SourceException;

        /// <summary>
        /// The state machine is boxed once, at its first suspension, and every later await resumes
        /// that same box.
        /// </summary>
        public Action GetMoveNext<TStateMachine>(ref TStateMachine stateMachine)
            where TStateMachine : IAsyncStateMachine
        {
            if (_moveNext == null)
            {
                IAsyncStateMachine boxed = stateMachine;
                _moveNext = boxed.MoveNext;
            }

            return _moveNext;
        }

        private void RunContinuation()
        {
            Action continuation = _continuation;
            _continuation = null;
            continuation?.Invoke();
        }
    }

    internal sealed class UniTaskCompletion<T> : UniTaskCompletion
    {
        private T _result;

        public void TrySetResult(T result)
        {
            if (IsCompleted)
            {
                return;
            }

            _result = result;
            TrySetResult();
        }

        public T GetResult()
        {
            ThrowIfFailed();
            return _result;
        }
    }

    internal static class UniTaskLog
    {
        /// <summary>
        /// Reports an exception nobody awaits (a UniTaskVoid or a forgotten UniTask). Cancellation
        /// is not an error and is dropped, as UniTask does by default.
        /// </summary>
        public static void Unobserved(Exception exception)
        {
            if (exception == null || exception is OperationCanceledException)
            {
                return;
            }

            Debug.LogException(exception);
        }
    }
}
