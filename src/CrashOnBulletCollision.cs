/*
 * When a bullet hits, crashes the unit if it is already dead; with DeadOnly cleared, every bullet
 * hit crashes it.
 */
using UnityEngine;

public class CrashOnBulletCollision : MonoBehaviour, IBulletCollisionListener
{
    public bool DeadOnly = true;

    [ComponentReference]
    IDeathController DeathController;
    
    [ComponentReference]
    ICrashable Crashable;

    void IBulletCollisionListener.OnBulletCollision(Collision collision)
    {
        if (DeathController.IsDead || !DeadOnly)
        {
            Crashable.Crash();
        }
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
