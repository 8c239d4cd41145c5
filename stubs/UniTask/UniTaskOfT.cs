// Stand-in for UniTask's UniTask<T>: an awaitable with a result, completed on the frame loop.
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        // Null means completed with _result.
        private readonly UniTaskCompletion<T> _completion;
        private readonly T _result;

        internal UniTask(UniTaskCompletion<T> completion)
        {
            _completion = completion;
            _result = default;
        }

        internal UniTask(T result)
        {
            _completion = null;
            _result = result;
        }

        public Awaiter GetAwaiter()
        {
            return new Awaiter(this);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTask<T> _task;

            internal Awaiter(UniTask<T> task)
            {
                _task = task;
            }

            public bool IsCompleted => _task._completion == null || _task._completion.IsCompleted;

            public T GetResult()
            {
                // Reading the result leaves the completion in place, so this UniTask can be
                // awaited again; UniTasks from real UniTask async methods return their pooled
                // source on the first GetResult.
                return _task._completion == null ? _task._result : _task._completion.GetResult();
            }

            public void OnCompleted(Action continuation)
            {
                if (_task._completion == null)
                {
                    continuation();
                    return;
                }

                _task._completion.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                OnCompleted(continuation);
            }
        }
    }
}
