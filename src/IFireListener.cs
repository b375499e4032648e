/*
 * Callback receiving each fired bullet and a notice when firing ceases.
 */
using UnityEngine;

public interface IFireListener
{
    void OnFire(GameObject bullet);

    void OnCeaseFire();
}
