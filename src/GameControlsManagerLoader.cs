/*
 * Hands GameControlsManager.Instance to ManagerLoaderBase, which reads the named member from it.
 */
using UnityEngine;

public class GameControlsManagerLoader : ManagerLoaderBase
{
    public GameControlsManagerLoader() : base() { }

    protected override object GetManager()
    {
        return GameControlsManager.Instance;
    }
}
