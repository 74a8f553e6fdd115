// Stand-in for the Unity engine (UnityEngine): coroutines and what they yield (null, WaitForSeconds,
// a nested IEnumerator, a Coroutine, an AsyncOperation, WWW).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines advance once a frame, after the Updates. Each keeps a stack of nested enumerators
    /// and the object it is waiting on.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    // Yielded, it is waited on as a nested enumerator: each frame until keepWaiting is false.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Waiting;
        internal float m_ResumeAt;
        internal int m_LastFrame = -1;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            m_Owner = owner;
            m_Stack.Push(root);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }

        // Runs until the next yield that waits (or the end).
        internal void Advance()
        {
            m_LastFrame = Time.frameCount;
            m_Waiting = null;
            while (!m_Done)
            {
                if (m_Stack.Count == 0) { Stop(); return; }
                IEnumerator top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (m_Done) return;
                if (!more) { m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                m_Waiting = y;
                if (y is WaitForSeconds w) m_ResumeAt = Time.time + w.m_Seconds;
                return;
            }
        }

        internal bool IsReady()
        {
            object w = m_Waiting;
            if (m_LastFrame == Time.frameCount) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= m_ResumeAt;
            if (w is Coroutine c) return c.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Start(Coroutine co)
        {
            running.Add(co);
            co.Advance();
        }

        // After the Updates, as in Unity.
        internal static void Run()
        {
            running.RemoveAll(c => c.m_Done);
            foreach (Coroutine co in running.ToArray())
            {
                // A coroutine whose object is inactive is only skipped here and resumes if the
                // object becomes live again. Unity stops a coroutine when its GameObject is
                // deactivated.
                if (co.m_Done || co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.IsLive) continue;
                if (co.IsReady()) co.Advance();
            }
        }
    }
}
