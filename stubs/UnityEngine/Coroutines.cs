/*
 * Stands in for the Unity engine: coroutines and what they may yield (null, WaitForSeconds,
 * WaitForSecondsRealtime, WaitWhile, WaitUntil, another Coroutine, a nested IEnumerator, a web
 * request or an AsyncOperation). The frame loop resumes them after Update.
 */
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
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    // Unity's custom instructions are enumerators that keep the coroutine waiting while keepWaiting.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_seconds;
        float m_waitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            m_seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_waitUntil < 0f)
                {
                    m_waitUntil = Time.realtimeSinceStartup + m_seconds;
                }
                bool wait = Time.realtimeSinceStartup < m_waitUntil;
                if (!wait)
                {
                    m_waitUntil = -1f;
                }
                return wait;
            }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting { get { return m_predicate(); } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;

        public bool isDone { get { return m_isDone; } }
        /// <summary>
        /// Progress jumps from 0 straight to 1 when done; Unity reports the values in between while
        /// the operation runs.
        /// </summary>
        public float progress { get { return m_isDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        // Every running coroutine in the order it started: the frame loop steps them after Update.
        internal static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;

        // What the coroutine waits for.
        int m_waitFrame = -1;
        float m_waitTime = -1f;
        Coroutine m_waitCoroutine;
        AsyncOperation m_waitOperation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
            m_stack.Push(routine);
        }

        internal void Stop()
        {
            m_done = true;
            m_owner.m_coroutines.Remove(this);
            s_running.Remove(this);
        }

        bool Waiting()
        {
            if (Time.frameCount <= m_waitFrame)
            {
                return true;
            }
            if (m_waitTime >= 0f && Time.time < m_waitTime)
            {
                return true;
            }
            if (m_waitCoroutine != null && !m_waitCoroutine.m_done)
            {
                return true;
            }
            if (m_waitOperation != null && !m_waitOperation.isDone)
            {
                return true;
            }
            return false;
        }

        // Runs the coroutine up to its next wait, if what it waits for is over.
        internal void Step()
        {
            while (!m_done && !Waiting())
            {
                m_waitFrame = -1;
                m_waitTime = -1f;
                m_waitCoroutine = null;
                m_waitOperation = null;

                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (m_done)
                {
                    return;
                }
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0)
                    {
                        Stop();
                    }
                    continue;
                }
                object yielded = top.Current;
                m_waitFrame = Time.frameCount;
                if (yielded is WaitForSeconds seconds)
                {
                    m_waitTime = Time.time + seconds.m_Seconds;
                }
                else if (yielded is Coroutine other)
                {
                    m_waitCoroutine = other;
                    m_waitFrame = other.m_done ? -1 : m_waitFrame;
                }
                else if (yielded is AsyncOperation operation)
                {
                    m_waitOperation = operation;
                }
                else if (yielded is IEnumerator nested)
                {
                    // Nested routines and custom instructions run at once, in this frame.
                    m_stack.Push(nested);
                    m_waitFrame = -1;
                }
            }
        }
    }
}
