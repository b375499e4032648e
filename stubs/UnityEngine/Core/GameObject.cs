// Stand-in for UnityEngine (engine core): GameObject — components, active state, tag/layer, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal int m_Scene;   // the scene handle; only a root's counts (Engine.PrefabScene for prefabs)
        [NonSerialized] string m_Tag = "Untagged";
        /// <summary>
        /// Any int is accepted as a layer here; Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            m_Name = name;
            var t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            m_Scene = Engine.ActiveSceneHandle;
            Engine.Register(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var c in components) AddComponent(c);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool CompareTag(string tag) { return m_Tag == tag; }
        internal int SceneHandle { get { return transform.root.gameObject.m_Scene; } }
        internal bool IsLive { get { return !m_Destroyed && SceneHandle != Engine.PrefabScene; } }

        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { for (var t = transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false; return true; }
        }
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy && IsLive) Engine.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (rt != null && !rt.IsAbstract && typeof(Component).IsAssignableFrom(rt) && GetComponent(rt) == null) AddComponent(rt);
            // DisallowMultipleComponent is not checked here, so a duplicate component gets added;
            // Unity refuses the duplicate and logs an error.
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            if (c is Transform nt)
            {
                var old = transform;   // a RectTransform takes the place of the Transform, as in the engine
                nt.CopyFrom(old);
                m_Components[0] = nt;
                old.m_Destroyed = true;
            }
            else m_Components.Add(c);
            SerializedFields.ApplyDefaults(c);
            if (c is MonoBehaviour mb && IsLive && activeInHierarchy) Engine.Activate(mb);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in m_Components) if (c is T t) l.Add(t); return l.ToArray(); }
        public Component[] GetComponents(Type type) { return m_Components.FindAll(type.IsInstanceOfType).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.Count > 0 ? l[0] : default(T); }
        public Component GetComponentInChildren(Type type) { var a = GetComponentsInChildren(type); return a.Length > 0 ? a[0] : null; }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var go in Subtree(includeInactive)) foreach (var c in go.m_Components) if (c is T t) results.Add(t);
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var l = new List<Component>();
            foreach (var go in Subtree(includeInactive)) foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) l.Add(c);
            return l.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.m_Parent)
                if (t.m_GameObject.activeInHierarchy) foreach (var c in t.m_GameObject.m_Components) if (c is T r) return r;
            return default(T);
        }

        // This object and its descendants, depth first; inactive ones only when asked for.
        internal List<GameObject> Subtree(bool includeInactive)
        {
            var list = new List<GameObject>();
            if (includeInactive || activeInHierarchy) AddSubtree(list, includeInactive);
            return list;
        }
        internal void AddSubtree(List<GameObject> list, bool includeInactive)
        {
            list.Add(this);
            foreach (var child in transform.m_Children)
                if (includeInactive || child.m_GameObject.m_ActiveSelf) child.m_GameObject.AddSubtree(list, includeInactive);
        }

        /// <summary>
        /// Only whole names are matched here; Unity treats a name containing '/' as a path through
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.LiveObjects()) if (go.m_Name == name && go.activeInHierarchy) return go;
            return null;
        }

        // Stand-in only: lets Physics/ deliver OnCollision*/OnTrigger* (sent to disabled scripts too, as in the engine).
        internal void SendEngineMessage(string methodName, object arg)
        {
            if (!IsLive || !activeInHierarchy) return;
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) Messages.Send(mb, methodName, arg);
        }
    }
}
