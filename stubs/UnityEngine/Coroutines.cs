// Stand-in for the Unity engine: yield instructions and the coroutine scheduler's per-routine state.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    // Real time is game time here, so that every run is the same.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;
        public WaitForSecondsRealtime(float time) { until = Engine.time + time; }
        public override bool keepWaiting { get { return !Engine.Reached(until); } }
    }

    /// <summary>
    /// Only isDone exists here, and nothing in this stub sets it. Unity's AsyncOperation also has
    /// progress, priority, allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string method;
        internal bool done;
        object wait;
        int waitFrame;
        int waitPhase;
        double resumeAt;
        List<Coroutine> waiters;

        internal static int phase;   // counts the scheduler's passes, so a routine runs at most once a pass

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            this.owner = owner;
            this.routine = routine;
            this.method = method;
        }

        bool OwnerLive { get { return !owner.destroyed && owner.gameObject.activeInHierarchy; } }

        // Runs the routine to its next yield.
        internal void Advance()
        {
            if (done)
                return;
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (done)
                return;
            if (!more)
            {
                Finish();
                return;
            }
            object y = routine.Current;
            wait = y;
            waitFrame = Engine.frameCount;
            waitPhase = phase;
            if (y is WaitForSeconds)
                resumeAt = Engine.time + ((WaitForSeconds)y).seconds;
            else if (y is IEnumerator && !(y is CustomYieldInstruction))
                wait = y = Engine.StartCoroutine(owner, (IEnumerator)y, null);
            var child = y as Coroutine;
            if (child != null && !child.done)
            {
                if (child.waiters == null)
                    child.waiters = new List<Coroutine>();
                child.waiters.Add(this);
            }
        }

        void Finish()
        {
            done = true;
            if (waiters == null)
                return;
            foreach (Coroutine w in waiters.ToArray())
                if (!w.done && w.wait == this && w.OwnerLive)
                    w.Advance();
        }

        internal bool Ready(bool endOfFrame)
        {
            if (!OwnerLive)
            {
                done = true;
                return false;
            }
            if (wait is WaitForEndOfFrame)
                return endOfFrame && waitPhase < phase;
            if (endOfFrame || Engine.frameCount <= waitFrame)
                return false;
            if (wait is WaitForSeconds)
                return Engine.Reached(resumeAt);
            if (wait is Coroutine)
                return ((Coroutine)wait).done;
            var custom = wait as CustomYieldInstruction;
            if (custom != null)
            {
                try
                {
                    return !custom.keepWaiting;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return true;
                }
            }
            var op = wait as AsyncOperation;
            if (op != null)
                return op.isDone;
            return true;
        }
    }
}
