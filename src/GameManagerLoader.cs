/*
 * Hands GameManager.Instance to ManagerLoaderBase as the object whose member gets read.
 */
using UnityEngine;

public class GameManagerLoader : ManagerLoaderBase
{
    public GameManagerLoader() : base() { }

    protected override object GetManager()
    {
        return GameManager.Instance;
    }
}
