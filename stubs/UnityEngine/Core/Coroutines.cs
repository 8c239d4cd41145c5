// Stand-in for Unity's coroutines and yield instructions, resumed by the frame loop in game time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
        internal Func<bool> Ready;
        internal Coroutines.Phase WaitPhase;
    }

    internal static class Coroutines
    {
        internal enum Phase
        {
            Update,
            Fixed,
            EndOfFrame
        }

        private static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }

            var coroutine = new Coroutine { Owner = owner, Routine = routine };
            coroutine.Stack.Push(routine);
            _running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            if (coroutine == null)
                return;

            coroutine.Done = true;
            _running.Remove(coroutine);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine) =>
            _running.FindAll(c => c.Owner == owner && c.Routine == routine).ForEach(Stop);

        internal static void StopAll(MonoBehaviour owner) =>
            _running.FindAll(c => ReferenceEquals(c.Owner, owner)).ForEach(Stop);

        internal static void Resume(Phase phase)
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (!coroutine.Done && coroutine.WaitPhase == phase && coroutine.Ready())
                    Step(coroutine);
            }
        }

        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.Done)
            {
                IEnumerator top = coroutine.Stack.Peek();
                bool moved;

                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(coroutine);
                    return;
                }

                if (!moved)
                {
                    coroutine.Stack.Pop();

                    if (coroutine.Stack.Count == 0)
                    {
                        Stop(coroutine);
                        return;
                    }

                    continue;
                }

                if (Wait(coroutine, top.Current))
                    return;
            }
        }

        /// <summary>Sets what the coroutine waits for; false when a nested routine was pushed instead.</summary>
        private static bool Wait(Coroutine coroutine, object yielded)
        {
            int frame = Time.frameCount;
            coroutine.WaitPhase = Phase.Update;

            switch (yielded)
            {
                case WaitForSeconds wait:
                    float until = Time.time + wait.Seconds;
                    coroutine.Ready = () => Time.time >= until;
                    return true;
                case WaitForFixedUpdate:
                    coroutine.WaitPhase = Phase.Fixed;
                    coroutine.Ready = () => true;
                    return true;
                case WaitForEndOfFrame:
                    coroutine.WaitPhase = Phase.EndOfFrame;
                    coroutine.Ready = () => true;
                    return true;
                case Coroutine other:
                    coroutine.Ready = () => other.Done;
                    return true;
                case AsyncOperation operation:
                    coroutine.Ready = () => operation.isDone;
                    return true;
                case IEnumerator nested:
                    coroutine.Stack.Push(nested);
                    return false;
                default:
                    coroutine.Ready = () => Time.frameCount > frame;
                    return true;
            }
        }
    }
}
