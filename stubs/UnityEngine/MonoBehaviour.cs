// Stand-in for the Unity engine: MonoBehaviour and coroutines (null, WaitForSeconds on game time,
// WaitForEndOfFrame, nested routines and coroutines, AsyncOperation and WWW).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                // Unity returns null here after the error, but this stub returns a Coroutine
                // already marked done, so a routine that yields it goes on at once and a null
                // check does not see the failure.
                return new Coroutine(this, null);
            }
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Step(false);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in coroutines) coroutine.done = true;
            coroutines.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A scene load that takes effect at the end of the next frame, as a short asynchronous load.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal int framesLeft = 1;

        public bool isDone { get; internal set; }

        public float progress { get { return isDone ? 1f : 0.9f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        internal int lastFrame = -1;
        object waiting;
        float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            done = routine == null;
        }

        internal bool WaitsForEndOfFrame { get { return waiting is WaitForEndOfFrame; } }

        /// <summary>Runs the routine on to its next yield when what it waits for is over.</summary>
        internal void Step(bool endOfFrame)
        {
            if (done || lastFrame == Time.frameCount || WaitsForEndOfFrame != endOfFrame) return;
            switch (waiting)
            {
                case WaitForSeconds _ when Time.time < waitUntil: return;
                case Coroutine inner when !inner.done: return;
                case AsyncOperation operation when !operation.isDone: return;
                case WWW www when !www.isDone: return;
            }
            lastFrame = Time.frameCount;
            waiting = null;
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
            if (!more)
            {
                done = true;
                owner.coroutines.Remove(this);
                return;
            }
            waiting = routine.Current;
            if (waiting is IEnumerator nested) waiting = owner.StartCoroutine(nested);
            if (waiting is WaitForSeconds wait) waitUntil = Time.time + wait.seconds;
        }
    }
}
