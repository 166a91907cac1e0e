// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, the WaitFor* instructions, CustomYieldInstruction and AsyncOperation.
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

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A yield that keeps its coroutine waiting while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    /// <summary>A running scene load; done once the scene's builder has run.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        /// <summary>
        /// Only 0 or 1 here; Unity's progress also takes values in between while a load runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    /// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, FixedUpdate, EndOfFrame, Other }

        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        Wait m_Wait;
        double m_Until;
        int m_SetFrame;
        object m_WaitOn;
        internal bool m_Done;

        internal bool WaitsOnOther { get { return m_Wait == Wait.Other; } }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        /// <summary>Runs the coroutine up to its next yield and notes what that yield waits for.</summary>
        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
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
                if (m_Done)
                    return;
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                if (y is Coroutine inner && inner.m_Done)
                    continue;
                m_SetFrame = Time.frameCount;
                m_WaitOn = null;
                if (y is WaitForSeconds w)
                {
                    m_Wait = Wait.Seconds;
                    m_Until = Time.Now + w.m_Seconds;
                }
                else if (y is WaitForFixedUpdate)
                    m_Wait = Wait.FixedUpdate;
                else if (y is WaitForEndOfFrame)
                    m_Wait = Wait.EndOfFrame;
                else if (y is Coroutine || y is AsyncOperation)
                {
                    m_Wait = Wait.Other;
                    m_WaitOn = y;
                }
                else
                    m_Wait = Wait.Frame;
                return;
            }
        }

        /// <summary>Whether the coroutine should go on in the given phase of the frame.</summary>
        internal bool Ready(Wait phase)
        {
            if (m_Done)
                return false;
            switch (m_Wait)
            {
                case Wait.Frame:
                    return phase == Wait.Frame && Time.frameCount > m_SetFrame;
                case Wait.Seconds:
                    return phase == Wait.Frame && Time.frameCount > m_SetFrame && Time.sTime >= m_Until - 1e-6;
                case Wait.Other:
                    return phase == Wait.Frame && (m_WaitOn is Coroutine c ? c.m_Done : ((AsyncOperation)m_WaitOn).isDone);
                default:
                    return phase == m_Wait;
            }
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }
    }
}
