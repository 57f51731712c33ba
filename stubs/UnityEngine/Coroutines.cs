// Stand-in for Unity's coroutines and yield instructions (plain engine replacement; no Unity code).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>A running coroutine: its iterator stack and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_WaitUntil;
        internal int m_WaitFrame;
        internal bool m_Done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>A yield instruction that waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_Until = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_Until) return true;
                m_Until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>The host's coroutine scheduler.</summary>
    internal static class Coroutines
    {
        internal enum Phase { FixedUpdate, Update, EndOfFrame }

        private static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Root = routine };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            s_All.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            c.m_Done = true;
            c.m_Owner?.m_Coroutines.Remove(c);
            s_All.Remove(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in owner.m_Coroutines.ToArray()) Stop(c);
        }

        internal static void Clear() => s_All.Clear();

        /// <summary>Moves the coroutine on until it yields something to wait for, or ends.</summary>
        private static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Host.LogException(e);
                    Stop(c);
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Stop(c); return; }
                    continue;
                }
                object current = top.Current;
                c.m_WaitFrame = Time.frameCount;
                switch (current)
                {
                    case IEnumerator nested when !(current is CustomYieldInstruction):
                        c.m_Stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        c.m_Wait = w;
                        c.m_WaitUntil = Time.time + w.m_Seconds;
                        return;
                    default:
                        c.m_Wait = current;
                        return;
                }
            }
        }

        private static bool Ready(Coroutine c, Phase phase)
        {
            if (phase == Phase.Update && c.m_WaitFrame >= Time.frameCount) return false;
            switch (c.m_Wait)
            {
                case WaitForFixedUpdate _: return phase == Phase.FixedUpdate;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= c.m_WaitUntil;
                case CustomYieldInstruction y: return phase == Phase.Update && !y.keepWaiting;
                case Coroutine other: return phase == Phase.Update && other.m_Done;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                default: return phase == Phase.Update;
            }
        }

        internal static void Resume(Phase phase)
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done || c.m_Owner.m_Destroyed) continue;
                if (!Ready(c, phase)) continue;
                c.m_Wait = null;
                Advance(c);
            }
        }
    }
}
