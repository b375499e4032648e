// Stand-in for UnityEngine (engine core): the object registry, activation (Awake/OnEnable/OnDisable) and destruction.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const int PrefabScene = -1, DontDestroyScene = -2;
        internal static int ActiveSceneHandle;
        // Every GameObject (prefabs too) and every awakened behaviour; destroyed ones are dropped at the end of a frame.
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly HashSet<Object> s_Destroying = new HashSet<Object>();

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        // Scene objects (not prefabs), not yet destroyed; objects made while iterating are seen too.
        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < s_Objects.Count; i++) if (s_Objects[i].IsLive) yield return s_Objects[i];
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                s_Behaviours.Add(mb);
                Messages.Call(mb, Messages.Of(mb).Awake);
            }
            if (mb.enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnableCalled = true;
                Messages.Call(mb, Messages.Of(mb).OnEnable);
            }
        }
        internal static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.m_EnableCalled) return;
            mb.m_EnableCalled = false;
            Messages.Call(mb, Messages.Of(mb).OnDisable);
        }
        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.m_Awoken || mb.m_Destroyed || !mb.m_GameObject.IsLive) return;
            if (!mb.enabled) Deactivate(mb);
            else if (mb.m_GameObject.activeInHierarchy) Activate(mb);
        }
        // go's activeInHierarchy flipped: it and its descendants with activeSelf set follow.
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            var list = new List<GameObject>();
            go.AddSubtree(list, false);
            foreach (var g in list)
            {
                if (g.m_Destroyed || g.activeInHierarchy != nowActive) continue;
                foreach (var c in g.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (nowActive) Activate(mb);
                    else { Deactivate(mb); Coroutines.StopAll(mb); }
                }
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go == null || go.SceneHandle == PrefabScene) return;
            if (go.transform.m_Parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.m_Scene = DontDestroyScene;
        }

        internal static void QueueDestroy(Object obj, float t) { s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + t)); }

        internal static void ProcessDestroys()
        {
            var now = Time.timeAsDouble;
            var due = s_PendingDestroy.FindAll(p => p.Value <= now + 1e-6);
            s_PendingDestroy.RemoveAll(p => p.Value <= now + 1e-6);
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed || !s_Destroying.Add(obj)) return;
            try
            {
                if (obj is GameObject go) DestroyGameObject(go);
                else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                else if (obj is Component c)
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && c.m_GameObject.IsLive)
                    {
                        Deactivate(mb);
                        if (mb.m_Awoken) Messages.Call(mb, Messages.Of(mb).OnDestroy);
                        Coroutines.StopAll(mb);
                    }
                    c.m_GameObject.m_Components.Remove(c);
                    c.m_Destroyed = true;
                }
                else obj.m_Destroyed = true;
            }
            finally { s_Destroying.Remove(obj); }
        }

        /// <summary>
        /// A prefab, which is not live, is only marked destroyed here, with no OnDisable or
        /// OnDestroy; Unity refuses to destroy a prefab asset and logs an error.
        /// </summary>
        static void DestroyGameObject(GameObject go)
        {
            var list = new List<GameObject>();
            go.AddSubtree(list, true);
            if (go.IsLive)
            {
                foreach (var g in list)
                    foreach (var c in g.m_Components.ToArray()) if (c is MonoBehaviour mb) Deactivate(mb);
                foreach (var g in list)
                    foreach (var c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Call(mb, Messages.Of(mb).OnDestroy);
            }
            var t = go.transform;
            if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
            foreach (var g in list)
            {
                g.m_Destroyed = true;
                foreach (var c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
            }
        }

        internal static void Compact()
        {
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        internal static void Reset()
        {
            foreach (var go in s_Objects) { go.m_Destroyed = true; foreach (var c in go.m_Components) c.m_Destroyed = true; }
            s_Objects.Clear(); s_Behaviours.Clear(); s_PendingDestroy.Clear(); s_Destroying.Clear();
            ActiveSceneHandle = 0;
        }
    }
}
