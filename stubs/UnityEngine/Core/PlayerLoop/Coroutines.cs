// Stand-in for UnityEngine (engine core): coroutine scheduling — null, WaitForSeconds, WaitForFixedUpdate, WaitForEndOfFrame, nested.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum Wait { Frame, Seconds, FixedUpdate, EndOfFrame, Routine, Async }
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        /// <summary>
        /// This stub starts the routine and runs it to its first yield even when the owner's
        /// GameObject is inactive, unlike Unity, which logs an error and starts nothing; here
        /// Resume only marks it done at the next phase.
        /// </summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_All.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in s_All) if (co.m_Owner == (object)owner) co.m_Done = true;
        }

        // Resumes the coroutines whose wait ends in this phase of the frame (Frame/Seconds/Async after Update).
        internal static void Resume(Wait phase)
        {
            int count = s_All.Count;
            for (int i = 0; i < count; i++)
            {
                var co = s_All[i];
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy) { co.m_Done = true; continue; }
                bool due;
                switch (co.m_Wait)
                {
                    case Wait.Frame: due = phase == Wait.Frame && Time.s_Frame > co.m_Frame; break;
                    case Wait.Seconds: due = phase == Wait.Frame && Time.s_Frame > co.m_Frame && Time.timeAsDouble + 1e-6 >= co.m_Until; break;
                    case Wait.Async: due = phase == Wait.Frame && ((AsyncOperation)co.m_WaitOn).isDone; break;
                    case Wait.Routine: due = false; break;   // resumed when the awaited coroutine ends
                    default: due = phase == co.m_Wait; break;
                }
                if (due) Advance(co);
            }
            s_All.RemoveAll(c => c.m_Done);
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { Finish(co); return; }
                var top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.m_Done) return;
                if (!more) { co.m_Stack.Pop(); continue; }
                var y = top.Current;
                co.m_Frame = Time.s_Frame;
                co.m_WaitOn = y;
                switch (y)
                {
                    case WaitForSeconds w: co.m_Wait = Wait.Seconds; co.m_Until = Time.timeAsDouble + w.m_Seconds; return;
                    case WaitForFixedUpdate _: co.m_Wait = Wait.FixedUpdate; return;
                    case WaitForEndOfFrame _: co.m_Wait = Wait.EndOfFrame; return;
                    case Coroutine c: if (c.m_Done) continue; co.m_Wait = Wait.Routine; return;
                    case AsyncOperation op: if (op.isDone) continue; co.m_Wait = Wait.Async; return;
                    case IEnumerator e: co.m_Stack.Push(e); continue;
                    default: co.m_Wait = Wait.Frame; return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            foreach (var other in s_All.ToArray())
                if (!other.m_Done && other.m_Wait == Wait.Routine && other.m_WaitOn == co) Advance(other);
        }

        internal static void Reset() { s_All.Clear(); }
    }
}
