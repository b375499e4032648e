/*
 * Callback receiving the position of an explosion.
 */
using UnityEngine;

public interface IExplosionListener
{
    void OnExplosion(Vector3 position);
}
