// Stands in for UnityEngine.MonoBehaviour: coroutines and Invoke by name.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Lifecycle.FindMethod(GetType(), methodName, 0);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine((IEnumerator)m.Invoke(this, null), methodName);
        }
        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            EngineLoop.s_Coroutines.Add(co);
            co.Advance();
            return co;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var co in EngineLoop.s_Coroutines) if (co.owner == this && co.methodName == methodName) co.done = true;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in EngineLoop.s_Coroutines) if (co.owner == this && co.root == routine) co.done = true;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines()
        {
            foreach (var co in EngineLoop.s_Coroutines) if (ReferenceEquals(co.owner, this)) co.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.s_Invokes.Add(new EngineLoop.PendingInvoke { owner = this, method = methodName, due = Time.time + time });
        }
        public void CancelInvoke(string methodName)
        {
            EngineLoop.s_Invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Seconds;
        float m_Until = -1;
        public WaitForSecondsRealtime(float time) { m_Seconds = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.realtimeSinceStartup + m_Seconds;
                return Time.realtimeSinceStartup < m_Until;
            }
        }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneCheck;
        public bool isDone { get { return doneCheck == null || doneCheck(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            root = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (wait is WaitForSeconds) return Time.time >= waitUntil;
            if (wait is Coroutine other) return other.done;
            if (wait is CustomYieldInstruction custom) return !custom.keepWaiting;
            if (wait is AsyncOperation op) return op.isDone;
            return true;
        }

        internal void Advance()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { done = true; Debug.LogError(e.ToString()); return; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                wait = top.Current;
                if (wait is IEnumerator nested && !(wait is CustomYieldInstruction)) { stack.Push(nested); continue; }
                if (wait is WaitForSeconds ws) waitUntil = Time.time + ws.m_Seconds;
                return;
            }
        }
    }
}
