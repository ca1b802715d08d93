// Stand-in for the Unity engine (UnityEngine): Coroutine (a running enumerator, stepped by Engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, EndOfFrame, FixedUpdate }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal bool done;
        internal Wait wait;

        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private int m_LastStepFrame = -1;
        private int m_LastStepPhase = -1;
        private float m_ResumeAt = float.NegativeInfinity;
        private CustomYieldInstruction m_Custom;
        private YieldInstruction m_Instruction;
        private Coroutine m_WaitingOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            root = routine;
            this.methodName = methodName;
            m_Stack.Push(routine);
        }

        internal void Stop() { done = true; }

        /// <summary>Whether it may go on now, in the phase of its kind.</summary>
        internal bool Ready()
        {
            if (wait == Wait.Frame)
            {
                if (m_LastStepFrame == Time.frameCount) return false;
                if (Time.time < m_ResumeAt) return false;
                if (m_WaitingOn != null && !m_WaitingOn.done) return false;
                if (m_Custom != null && m_Custom.keepWaiting) return false;
                if (m_Instruction != null && m_Instruction.KeepWaiting) return false;
                return true;
            }
            return m_LastStepPhase != Engine.phase;
        }

        /// <summary>Runs the enumerator (and the ones it nests) up to its next yield.</summary>
        internal void Step()
        {
            m_LastStepFrame = Time.frameCount;
            m_LastStepPhase = Engine.phase;
            m_ResumeAt = float.NegativeInfinity;
            m_Custom = null;
            m_Instruction = null;
            m_WaitingOn = null;
            wait = Wait.Frame;
            while (!done)
            {
                if (m_Stack.Count == 0) { done = true; return; }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.WriteException(e);
                    done = true;
                    return;
                }
                if (done) return;
                if (!moved) { m_Stack.Pop(); continue; }
                object y = top.Current;
                switch (y)
                {
                    case null:
                        return;
                    case WaitForSeconds w:
                        m_ResumeAt = Time.time + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        wait = Wait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        wait = Wait.FixedUpdate;
                        return;
                    case Coroutine c:
                        if (c.done) continue;
                        m_WaitingOn = c;
                        return;
                    case CustomYieldInstruction cy:
                        if (cy.keepWaiting) m_Custom = cy;
                        return;
                    case YieldInstruction yi:
                        m_Instruction = yi;
                        return;
                    case IEnumerator nested:
                        m_Stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }
    }
}
