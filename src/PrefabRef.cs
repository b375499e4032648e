using System;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[Serializable()]
public class PrefabRef
{
    public GameObject Prefab;
    public String PrefabPath;

    public PrefabRef(GameObject prefab)
    {
        Prefab = prefab;
        PrefabPath = String.Empty;
    }

    public PrefabRef(String path)
    {
        Prefab = null;
        PrefabPath = path;
    }

    public PrefabRef(GameObject prefab, String path)
    {
        Prefab = prefab;
        PrefabPath = path;
    }
}
