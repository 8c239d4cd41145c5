// Stand-in for Steamworks' SteamAPI: the queue of posted callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static readonly Queue<(int Frame, Action Deliver)> _pending = new();

        /// <summary>
        /// Delivers, in post order, the callbacks posted before the current frame; later ones wait
        /// for a later call. The example calls this once a frame.
        /// </summary>
        public static void RunCallbacks()
        {
            while (_pending.Count > 0 && _pending.Peek().Frame < Time.frameCount)
            {
                _pending.Dequeue().Deliver();
            }
        }

        internal static void Post<T>(T param)
        {
            _pending.Enqueue((Time.frameCount, () => Callback<T>.Dispatch(param)));
        }
    }
}
