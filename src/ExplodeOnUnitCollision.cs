using UnityEngine;

/// <summary>
/// Explodes this object's IExplosive when a unit runs into it or drives over it with its wheels,
/// as a land mine does.
/// </summary>
public class ExplodeOnUnitCollision : MonoBehaviour, IUnitCollisionListener, IWheelCollisionListener
{
    [ComponentReference]
    IExplosive Explosive;

    void IUnitCollisionListener.OnUnitCollision(GameObject other)
    {
        Explosive.Explode();
    }

    void IWheelCollisionListener.OnWheelCollision(GameObject vehicle)
    {
        Explosive.Explode();
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
