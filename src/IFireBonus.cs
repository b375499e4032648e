/*
 * Contract returning damage, fire-rate and accuracy bonuses, each computed from a given value.
 */
using UnityEngine;

public interface IFireBonus
{
    float GetFireBonus(float damage);

    float GetFireRPMBonus(float rpm);

    float GetAccuracyBonus(float inaccuracy);
}
