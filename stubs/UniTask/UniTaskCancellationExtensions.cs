// Stand-in for UniTask's GetCancellationTokenOnDestroy extension.
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskCancellationExtensions
    {
        /// <summary>Cancelled when the behaviour is destroyed.</summary>
        public static CancellationToken GetCancellationTokenOnDestroy(this MonoBehaviour monoBehaviour)
        {
            return monoBehaviour.destroyCancellationToken;
        }
    }
}
