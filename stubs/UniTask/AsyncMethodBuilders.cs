// Stand-in for UniTask's async method builders: what the compiler uses for async UniTask methods.
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Builders for UniTask, UniTask&lt;T&gt; and UniTaskVoid methods; each method that suspends
    /// gets a new UniTaskCompletion here, whereas UniTask rents its state-machine runners from
    /// pools.
    /// </summary>
    public struct AsyncUniTaskMethodBuilder
    {
        // Created at the first suspension (before the state machine is boxed) or on an exception;
        // still null at the end means the method finished synchronously.
        private UniTaskCompletion _completion;

        public static AsyncUniTaskMethodBuilder Create()
        {
            return default;
        }

        public UniTask Task => new UniTask(_completion);

        public void Start<TStateMachine>(ref TStateMachine stateMachine)
            where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult()
        {
            _completion?.TrySetResult();
        }

        public void SetException(Exception exception)
        {
            _completion ??= new UniTaskCompletion();
            _completion.TrySetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            _completion ??= new UniTaskCompletion();
            awaiter.OnCompleted(_completion.GetMoveNext(ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            _completion ??= new UniTaskCompletion();
            awaiter.UnsafeOnCompleted(_completion.GetMoveNext(ref stateMachine));
        }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private UniTaskCompletion<T> _completion;
        private T _result;

        public static AsyncUniTaskMethodBuilder<T> Create()
        {
            return default;
        }

        public UniTask<T> Task => _completion == null ? new UniTask<T>(_result) : new UniTask<T>(_completion);

        public void Start<TStateMachine>(ref TStateMachine stateMachine)
            where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult(T result)
        {
            if (_completion == null)
            {
                _result = result;
                return;
            }

            _completion.TrySetResult(result);
        }

        public void SetException(Exception exception)
        {
            _completion ??= new UniTaskCompletion<T>();
            _completion.TrySetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            _completion ??= new UniTaskCompletion<T>();
            awaiter.OnCompleted(_completion.GetMoveNext(ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            _completion ??= new UniTaskCompletion<T>();
            awaiter.UnsafeOnCompleted(_completion.GetMoveNext(ref stateMachine));
        }
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        // Only holds the boxed state machine; nobody waits on a UniTaskVoid.
        private UniTaskCompletion _runner;

        public static AsyncUniTaskVoidMethodBuilder Create()
        {
            return default;
        }

        public UniTaskVoid Task => default;

        public void Start<TStateMachine>(ref TStateMachine stateMachine)
            where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult()
        {
        }

        public void SetException(Exception exception)
        {
            UniTaskLog.Unobserved(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            _runner ??= new UniTaskCompletion();
            awaiter.OnCompleted(_runner.GetMoveNext(ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion
            where TStateMachine : IAsyncStateMachine
        {
            _runner ??= new UniTaskCompletion();
            awaiter.UnsafeOnCompleted(_runner.GetMoveNext(ref stateMachine));
        }
    }
}
