/*
 * Fire bonuses map inaccuracy, damage and rate of fire to new values. The simple form computes
 * value * multiplier + add and clamps the result at zero.
 */
using UnityEngine;

/// <summary>
/// Base class for fire bonuses
/// </summary>
public abstract class FireBonusBase : MonoBehaviour, IFireBonus
{
    // Get the new value after this bonus is applied to it
    public abstract float GetAccuracyBonus(float inaccuracy);
    public abstract float GetFireBonus(float damage);
    public abstract float GetFireRPMBonus(float rpm);
    // The damage change as IBonusInfo shows it: null where it changes nothing
    public abstract float? PointBonus { get; }
    public abstract float? PercentageBonus { get; }
}

/// <summary>
/// A straightforward implementation of a fire bonus
/// bonus.x = bonus.x * Multiplier + Add
/// </summary>
public class SimpleFireBonus : FireBonusBase, IFireBonus
{
    public float InaccuracyAdd;
    public float FireAdd;
    public float RPMAdd;

    public float InaccuracyMultiplier = 1.0f;
    public float FireMultiplier = 1.0f;
    public float RPMMultiplier = 1.0f;

    public override float? PointBonus { get { return FireAdd != 0 ? FireAdd : (float?)null; } }
    public override float? PercentageBonus { get { return FireMultiplier != 1.0f ? (FireMultiplier - 1.0f) * 100.0f : (float?)null; } }

    public override float GetAccuracyBonus(float inaccuracy)
    {
        // For example, inaccuracy 2 with multiplier 0.5 and add 0 gives 1. A negative add that
        // pushes the result below zero yields 0, never a negative value.
        return Mathf.Max(0.0f, inaccuracy * InaccuracyMultiplier + InaccuracyAdd);
    }

    public override float GetFireBonus(float damage)
    {
        return Mathf.Max(0.0f, damage * FireMultiplier + FireAdd);
    }

    public override float GetFireRPMBonus(float rpm)
    {
        // The int 0 is promoted to float, so this clamps the same way as the other two methods.
        return Mathf.Max(0, rpm * RPMMultiplier + RPMAdd);
    }
}
