// Stands in for UnityEngine.Events (UnityEvent, UnityAction, persistent listeners) of the Unity engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public UnityEventCallState callState = UnityEventCallState.RuntimeOnly;

        internal void Invoke()
        {
            // RuntimeOnly calls fire here in any case, whereas Unity skips them outside play mode.
            if (callState == UnityEventCallState.Off || target == null || string.IsNullOrEmpty(methodName)) return;
            MethodInfo m = Lifecycle.FindMethod(target.GetType(), methodName, 0);
            if (m != null) m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, CultureInfo.InvariantCulture);
        }
    }

    public abstract class UnityEventBase
    {
        internal readonly List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        internal readonly List<Delegate> m_Calls = new List<Delegate>();

        public void RemoveAllListeners() { m_Calls.Clear(); }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            if (index >= 0 && index < m_PersistentCalls.Count) m_PersistentCalls[index].callState = state;
        }

        internal void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray()) call.Invoke();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Calls.Add(call); }

        public void RemoveListener(UnityAction call) { m_Calls.RemoveAll(d => d.Equals(call)); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate d in m_Calls.ToArray()) ((UnityAction)d)();
        }
    }
}
