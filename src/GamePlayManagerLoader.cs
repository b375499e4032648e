/*
 * Hands GamePlayManager.Instance to ManagerLoaderBase as the object whose member gets read.
 */
using UnityEngine;

public class GamePlayManagerLoader : ManagerLoaderBase
{
    public GamePlayManagerLoader() : base() { }

    protected override object GetManager()
    {
        return GamePlayManager.Instance;
    }
}
