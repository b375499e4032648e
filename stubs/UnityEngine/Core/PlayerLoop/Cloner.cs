// Stand-in for UnityEngine (engine core): Instantiate — clones an object tree, then the clones come alive.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                SerializedFields.CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var srcRoot = original as GameObject ?? ((Component)original).m_GameObject;
            var pairs = new List<KeyValuePair<Object, Object>>();
            var root = CloneTree(srcRoot, map, pairs);
            root.m_Name = srcRoot.m_Name + "(Clone)";
            foreach (var p in pairs) SerializedFields.CopyFields(p.Key, p.Value, map);
            foreach (var p in pairs) if (!(p.Value is Transform)) SerializedFields.ApplyDefaults(p.Value);

            var t = root.transform;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            else root.m_Scene = Engine.ActiveSceneHandle;
            if (setPose) { t.position = position; t.rotation = rotation; }
            else if (parent == null && srcRoot.transform.m_Parent != null) { t.position = srcRoot.transform.position; t.rotation = srcRoot.transform.rotation; }

            if (root.IsLive && root.activeInHierarchy) Engine.ActiveChanged(root, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Object, Object>> pairs)
        {
            var go = new GameObject(src.m_Name) { layer = src.layer, tag = src.tag };
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            foreach (var c in src.m_Components)
            {
                Component clone;
                if (c is Transform)
                {
                    clone = go.transform;
                    if (clone.GetType() != c.GetType())
                    {
                        clone = (Component)Activator.CreateInstance(c.GetType(), true);
                        clone.m_GameObject = go;
                        go.m_Components[0] = clone;
                    }
                }
                else
                {
                    clone = (Component)Activator.CreateInstance(c.GetType(), true);
                    clone.m_GameObject = go;
                    go.m_Components.Add(clone);
                }
                map[c] = clone;
                pairs.Add(new KeyValuePair<Object, Object>(c, clone));
            }
            foreach (var child in src.transform.m_Children)
            {
                var cc = CloneTree(child.m_GameObject, map, pairs).transform;
                cc.m_Parent = go.transform;
                go.transform.m_Children.Add(cc);
            }
            return go;
        }
    }
}
