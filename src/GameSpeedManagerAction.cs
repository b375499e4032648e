/*
 * Points the reflection-based manager actions at the game speed manager's singleton instance.
 */
using UnityEngine;

public class GameSpeedManagerAction : ManagerActionBase
{
    public override object GetInstanceObject()
    {
        return GameSpeedManager.Instance;
    }
}
