/*
 * Points the reflection-based manager actions at the game controls manager's singleton instance.
 */
using UnityEngine;

public class GameControlsManagerAction : ManagerActionBase
{
    public override object GetInstanceObject()
    {
        return GameControlsManager.Instance;
    }
}
