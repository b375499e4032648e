using UnityEngine;

/// <summary>
/// Refers to a particle instance made by ParticleManager; a default handle is empty.
/// </summary>
public struct ParticleHandle
{
    private GameObject _GameObject;

    public ParticleHandle(GameObject go)
    {
        _GameObject = go;
    }

    public GameObject GameObject
    {
        get { return _GameObject; }
    }

    public bool Empty
    {
        get { return GameObject == null; }
    }
}
