/*
 * Points the reflection-based manager actions at the gameplay manager's singleton instance.
 */
using UnityEngine;

public class GamePlayManagerAction : ManagerActionBase
{
    public override object GetInstanceObject()
    {
        return GamePlayManager.Instance;
    }
}
