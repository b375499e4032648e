/*
 * Hands AudioManager.Instance to ManagerLoaderBase, which reads the named member from it.
 */
using UnityEngine;

public class AudioManagerLoader : ManagerLoaderBase
{
    public AudioManagerLoader() : base() { }

    protected override object GetManager()
    {
        return AudioManager.Instance;
    }
}
