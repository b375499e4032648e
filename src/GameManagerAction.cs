/*
 * Points the reflection-based manager actions at the game manager's singleton instance.
 */
using UnityEngine;

public class GameManagerAction : ManagerActionBase
{
    public override object GetInstanceObject()
    {
        return GameManager.Instance;
    }
}
