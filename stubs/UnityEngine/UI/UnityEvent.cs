// Stand-in for UnityEngine (events): UnityEvent and UnityAction; runtime listeners only, invoked in order.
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

        protected void Add(Delegate call) { if (m_Calls == null) m_Calls = new List<Delegate>(); m_Calls.Add(call); }
        protected void Remove(Delegate call) { if (m_Calls != null) m_Calls.Remove(call); }
        public void RemoveAllListeners() { if (m_Calls != null) m_Calls.Clear(); }
        protected Delegate[] Calls() { return m_Calls == null ? Array.Empty<Delegate>() : m_Calls.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (var c in Calls()) ((UnityAction)c)(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (var c in Calls()) ((UnityAction<T0>)c)(arg0); }
    }
}
