/*
 * A callback that takes the other object in a unit collision; ExplodeOnUnitCollision implements
 * it.
 */
using UnityEngine;

public interface IUnitCollisionListener
{
    void OnUnitCollision(GameObject other);
}
