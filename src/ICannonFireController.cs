/*
 * Turret fire contract with inaccuracy and its setter, muzzle speed and a settable muzzle
 * slowdown.
 */
using UnityEngine;

public interface ICannonFireController : ITurretFireController, IFireController
{
    float Inaccuracy { get; }

    float MuzzleSpeed { get; }

    float MuzzleSlowDown { get; set; }

    void SetInaccuracy(float inaccuracy);
}
