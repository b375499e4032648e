// Stand-in for UnityEngine (engine core): serialized fields — defaults for new components and the field copy Instantiate does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        const int MaxDepth = 10;   // the engine's nesting limit for serialized classes
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Fields = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly ConcurrentDictionary<Type, bool> s_Serializable = new ConcurrentDictionary<Type, bool>();

        // The fields the engine keeps for a type: of scripts, the public and [SerializeField] ones of the type and
        // all its bases, of serializable types; of the engine's own (stand-in) types, all of serializable types
        // but [NonSerialized] ones (runtime state of a stand-in type must be [NonSerialized] or of another type).
        internal static FieldInfo[] Fields(Type type)
        {
            return s_Fields.GetOrAdd(type, t =>
            {
                var list = new List<FieldInfo>();
                for (var b = t; b != null && b != typeof(object); b = b.BaseType)
                    foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsLiteral) continue;
                        if (f.IsInitOnly || !IsSerializable(f.FieldType)) continue;
                        if (b.Assembly == s_Engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                    }
                return list.ToArray();
            });
        }

        static bool IsSystem(Type t) { var n = t.Assembly.GetName().Name; return n == "System.Private.CoreLib" || n.StartsWith("System.") || n == "mscorlib" || n == "netstandard"; }
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }
        static bool IsSerializableClass(Type t) { return t.IsClass && !t.IsAbstract && t.IsSerializable && !IsSystem(t) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t); }

        static readonly ConcurrentDictionary<Type, bool> s_HasRefs = new ConcurrentDictionary<Type, bool>();
        static bool HasReferences(Type t)
        {
            return s_HasRefs.GetOrAdd(t, x =>
            {
                foreach (var f in Fields(x))
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || f.FieldType == x || HasReferences(f.FieldType))) return true;
                return false;
            });
        }

        static bool IsSerializable(Type t)
        {
            return s_Serializable.GetOrAdd(t, x =>
            {
                if (x.IsPrimitive || x.IsEnum || x == typeof(string) || typeof(Object).IsAssignableFrom(x)) return true;
                if ((x.IsArray && x.GetArrayRank() == 1) || IsList(x))
                {
                    var e = ElementType(x);
                    return !e.IsArray && !IsList(e) && IsSerializable(e);
                }
                if (x.IsValueType) return x.Assembly == s_Engine || (x.IsSerializable && !IsSystem(x) && !x.IsGenericType);
                return IsSerializableClass(x);
            });
        }

        // As the engine does: the parameterless constructor if there is one, else no constructor at all.
        static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        // A new component (or ScriptableObject) gets what the engine's serialization would give it: no null
        // serializable class, array, List or string in its serialized fields.
        internal static void ApplyDefaults(object obj) { ApplyDefaults(obj, 0); }
        static void ApplyDefaults(object obj, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (var f in Fields(obj.GetType()))
            {
                if (f.DeclaringType.Assembly == s_Engine && obj is Object) continue;
                var v = f.GetValue(obj);
                var nv = Fill(v, f.FieldType, depth);
                if (!ReferenceEquals(nv, v)) f.SetValue(obj, nv);
            }
        }
        static object Fill(object v, Type type, int depth)
        {
            if (type == typeof(string)) return v ?? "";
            if (type.IsArray || IsList(type))
            {
                var e = ElementType(type);
                if (v == null) return type.IsArray ? Array.CreateInstance(e, 0) : Activator.CreateInstance(type);
                if (IsSerializableClass(e))
                {
                    var l = (IList)v;
                    for (int i = 0; i < l.Count; i++) l[i] = Fill(l[i], e, depth + 1);
                }
                return v;
            }
            if (IsSerializableClass(type) && depth < MaxDepth)
            {
                if (v == null) v = New(type);
                ApplyDefaults(v, depth + 1);
            }
            return v;
        }

        // Instantiate's copy: serialized fields from src to dst; references to Objects of the cloned tree
        // go to their clones (map), other Object references are kept, serializable values are deep-copied.
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, 0));
        }

        static object Copy(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) { Object c; return map.TryGetValue(o, out c) ? c : o; }
            if (v is string || type.IsPrimitive || type.IsEnum) return v;
            if (v is Array a && type.IsArray)
            {
                var e = type.GetElementType();
                var r = Array.CreateInstance(e, a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), e, map, depth), i);
                return r;
            }
            if (IsList(type))
            {
                var e = ElementType(type);
                var src = (IList)v;
                var r = (IList)Activator.CreateInstance(type, src.Count);
                foreach (var x in src) r.Add(Copy(x, e, map, depth));
                return r;
            }
            if (depth >= MaxDepth) return v;
            if (type.IsValueType)
            {
                if (!HasReferences(type)) return v;
                object boxed = v;   // already a boxed copy; its fields are copied in turn
                foreach (var f in Fields(type)) f.SetValue(boxed, Copy(f.GetValue(v), f.FieldType, map, depth + 1));
                return boxed;
            }
            if (IsSerializableClass(type))
            {
                var r = New(v.GetType());
                foreach (var f in Fields(v.GetType())) f.SetValue(r, Copy(f.GetValue(v), f.FieldType, map, depth + 1));
                return r;
            }
            return v;
        }
    }
}
