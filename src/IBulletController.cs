/*
 * Contract reporting whether a bullet has hit and the first object it hit.
 */
using UnityEngine;

public interface IBulletController
{
    GameObject FirstHitTarget { get; }

    bool AlreadyHit { get; }
}
