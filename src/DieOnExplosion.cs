/*
 * Kills the unit through its death controller whenever an explosion notification reaches it; Awake
 * resolves that controller first.
 */
using UnityEngine;

public class DieOnExplosion : MonoBehaviour, IExplosionListener
{
    [ComponentReference]
    private IDeathController DeathController;

    void IExplosionListener.OnExplosion(Vector3 position)
    {
        DeathController.Die();
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
