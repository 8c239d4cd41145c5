// Stand-in for UniTask's UniTaskVoid: the return type of fire-and-forget async methods.
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        /// <summary>
        /// The method already runs on its own and its builder prints what it throws; this only
        /// marks the call as deliberately not awaited.
        /// </summary>
        public void Forget()
        {
        }
    }
}
