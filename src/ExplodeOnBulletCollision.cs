/*
 * Triggers its IExplosive at the average of the collision's contact points when a bullet hits it.
 * With DeadOnly set, it explodes only if a death controller is found and reports the unit dead.
 */
using UnityEngine;
using System;

/// <summary>
/// On hit, explode according to a specified explosive controller
/// </summary>
public class ExplodeOnBulletCollision : MonoBehaviour, IBulletCollisionListener
{
    [ComponentReference]
    private IExplosive Explosive;          // My explosive type
    public bool DeadOnly;                   // This object only explodes after it's already dead (e.g. could be a wreck)
    [ComponentReference]
    private IDeathController DeathController; // Before we explode, check whether we're dead

    // Get the midpoint of explosions if we collided with multiple points
    Vector3 GetExplosionPosition(Collision collision)
    {
        Vector3 explosionPoint = new Vector3(0, 0, 0);
        // With zero contacts there would be nothing to average.
        if (collision.contacts.Length == 0)
            throw new System.ArgumentException(); // Throw an eception so we can notice this in testing. Not expecting contacts to be 0.
        
        foreach (var p in collision.contacts)
        {
            explosionPoint += p.point;
        }
        // For example, contacts at (0,0,0) and (2,0,4) give (1,0,2).
        return explosionPoint / (float)collision.contacts.Length;
    }

    // Explode on hit
    void IBulletCollisionListener.OnBulletCollision(Collision collision)
    {
        IDeathController dc = DeathController;
        
        // Only explode when dead, if we want that behaviour
        if (!DeadOnly || (dc != null && dc.IsDead))
        {
            // With DeadOnly set and no death controller found, this line is never reached.
            Vector3 pos = GetExplosionPosition(collision);

            Explosive.Explode(pos);
        }
    }
    #region Component lifetime

    void Awake()
    {
        ComponentReference.Init(this);
    }

    #endregion
}
