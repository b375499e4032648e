/*
 * Callback receiving the Collision when a bullet collides.
 */
using UnityEngine;

public interface IBulletCollisionListener
{
    void OnBulletCollision(Collision collision);
}
