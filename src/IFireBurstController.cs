/*
 * Contract asking whether the burst currently allows firing.
 */
using UnityEngine;

public interface IFireBurstController
{
    bool CanFire();
}
