// Stand-in for UnityEngine coroutines and yield instructions (Unity engine is not here): real stepping on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, FixedUpdate, EndOfFrame }

        readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        int m_WaitFrame;
        float m_WaitUntil;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Root = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
            EngineLoop.s_Coroutines.Add(this);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
            EngineLoop.s_Coroutines.Remove(this);
        }

        internal bool Ready(Phase phase)
        {
            if (m_Owner == null)
            {
                Stop();
                return false;
            }
            switch (m_Wait)
            {
                case WaitForFixedUpdate _:
                    return phase == Phase.FixedUpdate;
                case WaitForEndOfFrame _:
                    return phase == Phase.EndOfFrame;
            }
            if (phase != Phase.Update || Time.frameCount <= m_WaitFrame)
                return false;
            switch (m_Wait)
            {
                case WaitForSeconds _:
                    return Time.time >= m_WaitUntil;
                case WaitForSecondsRealtime _:
                    return Time.realtimeSinceStartup >= m_WaitUntil;
                case CustomYieldInstruction cy:
                    return !cy.keepWaiting;
                case Coroutine other:
                    return other.m_Done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        internal void Step()
        {
            while (m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Stop();
                    return;
                }
                if (m_Done)
                    return;
                if (!more)
                {
                    m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = y;
                m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                    m_WaitUntil = Time.time + w.m_Seconds;
                else if (y is WaitForSecondsRealtime wr)
                    m_WaitUntil = Time.realtimeSinceStartup + wr.waitTime;
                if (y is WaitForEndOfFrame || y is WaitForFixedUpdate)
                    m_WaitFrame = -1;
                return;
            }
            Stop();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting { get { return false; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        internal void Complete() { isDone = true; }
    }
}
