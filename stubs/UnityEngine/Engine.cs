// Stand-in for Unity's player loop: the example runs one frame a call to RunFrame.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Raised each fixed step after FixedUpdate: the physics step.</summary>
        public static event Action PhysicsStepping;
        /// <summary>Raised after each fixed step (FixedUpdate, then physics).</summary>
        public static event Action FixedStepped;
        /// <summary>Raised each frame before the Update messages.</summary>
        public static event Action Updating;
        /// <summary>Raised at the end of each frame, after LateUpdate and the destroys.</summary>
        public static event Action FrameEnded;

        private static readonly FrameContext _context = new FrameContext();

        public static void RunFrame()
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            Time.frameCount++;
            Time.time += Time.fixedDeltaTime;
            SceneManager.ProcessPending();
            Runtime.RunStarts();
            Runtime.SendToAll("FixedUpdate");
            PhysicsStepping?.Invoke();
            FixedStepped?.Invoke();
            Coroutines.Resume(Coroutines.Phase.Fixed);
            Runtime.RunStarts();
            Updating?.Invoke();
            _context.RunPosted();
            Runtime.SendToAll("Update");
            Coroutines.Resume(Coroutines.Phase.Update);
            Runtime.SendToAll("LateUpdate");
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            Runtime.ProcessDestroys();
            FrameEnded?.Invoke();
        }

        /// <summary>Builds a prefab or other asset: objects made inside are in no scene and get no lifecycle calls.</summary>
        public static T BuildAsset<T>(Func<T> build)
        {
            bool outer = Runtime.BuildingAssets;
            Runtime.BuildingAssets = true;

            try
            {
                return build();
            }
            finally
            {
                Runtime.BuildingAssets = outer;
            }
        }
    }

    /// <summary>Runs what async code posts back to the main thread inside the frame, logging what escapes.</summary>
    internal sealed class FrameContext : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback callback, object state)> _posted = new Queue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => _posted.Enqueue((d, state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        internal void RunPosted()
        {
            while (_posted.Count > 0)
            {
                (SendOrPostCallback callback, object state) = _posted.Dequeue();

                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => fixedDeltaTime;
        public static float fixedDeltaTime => 0.02f;
        public static int frameCount { get; internal set; }
    }
}
