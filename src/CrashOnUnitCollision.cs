/*
 * On collision with another unit, crashes this unit if it is dead; with DeadOnly cleared, a living
 * unit also crashes when the other unit is an enemy.
 */
using UnityEngine;

public class CrashOnUnitCollision : MonoBehaviour, IUnitCollisionListener
{
    public bool DeadOnly = true;

    [ComponentReference]
    IDeathController DeathController;
    
    [ComponentReference]
    ICrashable Crashable;
    
    ITeamAssignment TeamAssignment;

    void IUnitCollisionListener.OnUnitCollision(GameObject other)
    {
        // The team lookup is done on the first collision and cached; while none is found it is
        // retried, and a living unit never crashes here without one.
        if (TeamAssignment == null)
        {
            TeamAssignment = gameObject.GetComponent<ITeamAssignment>();
        }
        var teamAssignment = this.TeamAssignment;
        if (DeathController.IsDead)
        {
            Crashable.Crash();
        }
        else if (!DeadOnly && teamAssignment != null && teamAssignment.IsEnemy(other))
        {
            Crashable.Crash();
        }
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
