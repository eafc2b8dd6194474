// Stands in for UnityEngine's coroutines: Coroutine, YieldInstruction, WaitForSeconds and AsyncOperation.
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
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal MonoBehaviour owner;
        internal string methodName;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitFor;
        double resumeAt;
        int steppedFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy || owner.gameObject.IsPrefab)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            c.Step();
            return c;
        }

        // Runs the coroutine to its next yield; a nested IEnumerator runs in place until it ends.
        void Step()
        {
            steppedFrame = Time.frameCount;
            while (stack.Count > 0 && !done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (done)
                    return;
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                waitFor = top.Current;
                if (waitFor is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (waitFor is WaitForSeconds w)
                    resumeAt = Time.timeExact + w.seconds - 1e-6;
                return;
            }
            done = true;
        }

        bool Ready()
        {
            if (waitFor is WaitForSeconds)
                return Time.timeExact >= resumeAt;
            if (waitFor is Coroutine c)
                return c.done;
            if (waitFor is AsyncOperation a)
                return a.isDone;
            return true;
        }

        // The coroutine pass of a frame: resumes every coroutine whose wait is over, once a frame at most
        // (again while one ends that another waits for).
        internal static void StepAll()
        {
            bool stepped = true;
            while (stepped)
            {
                stepped = false;
                foreach (Coroutine c in running.ToArray())
                    if (!c.done && c.steppedFrame != Time.frameCount && c.Ready())
                    {
                        c.Step();
                        stepped = true;
                    }
            }
            running.RemoveAll(c => c.done);
        }
    }
}
