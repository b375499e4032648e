// Stand-in for UnityEngine (events): UnityEvent and UnityAction; runtime listeners, then persistent ones (the editor's wiring), invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized (nor copied by Instantiate), as in the engine.
        [NonSerialized] private List<Delegate> m_Calls;
        // Persistent listeners are serialized: Instantiate copies them, pointing targets inside the clone at its own objects.
        [SerializeField] private List<PersistentCall> m_PersistentCalls;

        [Serializable]
        private class PersistentCall { public Object m_Target; public string m_MethodName; }

        protected void Add(Delegate call) { if (m_Calls == null) m_Calls = new List<Delegate>(); m_Calls.Add(call); }
        protected void Remove(Delegate call) { if (m_Calls != null) m_Calls.Remove(call); }
        public void RemoveAllListeners() { if (m_Calls != null) m_Calls.Clear(); }
        // Stand-in only: a listener as the engine's editor wires it (a target object and its public method), for scene scripts.
        public void AddPersistentListener(Object target, string methodName)
        {
            if (m_PersistentCalls == null) m_PersistentCalls = new List<PersistentCall>();
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });
        }
        protected Delegate[] Calls(Type type)
        {
            var calls = m_Calls == null ? new List<Delegate>() : new List<Delegate>(m_Calls);
            if (m_PersistentCalls != null) foreach (var p in m_PersistentCalls) calls.Add(Delegate.CreateDelegate(type, p.m_Target, p.m_MethodName));
            return calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (var c in Calls(typeof(UnityAction))) ((UnityAction)c)(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (var c in Calls(typeof(UnityAction<T0>))) ((UnityAction<T0>)c)(arg0); }
    }
}
