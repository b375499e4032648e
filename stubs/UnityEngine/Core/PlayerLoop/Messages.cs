// Stand-in for UnityEngine (engine core): script messages found by reflection (private ones too), cached per type.
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Messages
    {
        public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy;
        readonly Type m_Type;
        readonly ConcurrentDictionary<string, MethodInfo> m_Other = new ConcurrentDictionary<string, MethodInfo>();
        static readonly ConcurrentDictionary<Type, Messages> s_Cache = new ConcurrentDictionary<Type, Messages>();

        Messages(Type type)
        {
            m_Type = type;
            Awake = Find(type, "Awake", 0); OnEnable = Find(type, "OnEnable", 0); Start = Find(type, "Start", 0);
            FixedUpdate = Find(type, "FixedUpdate", 0); Update = Find(type, "Update", 0); LateUpdate = Find(type, "LateUpdate", 0); OnGUI = Find(type, "OnGUI", 0);
            OnDisable = Find(type, "OnDisable", 0); OnDestroy = Find(type, "OnDestroy", 0);
        }

        internal static Messages Of(MonoBehaviour mb) { return mb.m_Messages ?? (mb.m_Messages = s_Cache.GetOrAdd(mb.GetType(), t => new Messages(t))); }

        // The most derived declaration of a method with that name and at most maxParams parameters.
        static MethodInfo Find(Type type, string name, int maxParams)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= maxParams && !m.IsGenericMethodDefinition) return m;
            return null;
        }

        // Calls a message; an exception is logged and the loop goes on, as in the engine. Returns the result.
        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // Any other message by name (OnCollisionEnter(Collision), OnTriggerEnter(Collider), ...), with or without its argument.
        internal static void Send(MonoBehaviour mb, string name, object arg)
        {
            var set = Of(mb);
            var m = set.m_Other.GetOrAdd(name, n => Find(set.m_Type, n, 1));
            if (m == null) return;
            var ps = m.GetParameters();
            if (ps.Length == 0) Call(mb, m);
            else if (arg == null || ps[0].ParameterType.IsInstanceOfType(arg)) Call(mb, m, new[] { arg });
        }
    }
}
