/*
 * Points the reflection-based manager actions at the audio manager's singleton instance.
 */
using UnityEngine;

public class AudioManagerAction : ManagerActionBase
{
    public override object GetInstanceObject()
    {
        return AudioManager.Instance;
    }
}
