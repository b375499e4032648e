/*
 * Armour bonuses map an armour value and an immobilize level to new values; the simple form
 * multiplies, then adds. Armour is clamped at zero, and the immobilize level is clamped to the
 * range 0 to 1.
 */
using UnityEngine;

/// <summary>
/// Base class for armour bonuses
/// </summary>
public abstract class ArmourBonusBase : MonoBehaviour, IArmourBonus
{
    // Get the new value after this bonus is applied to it
    public abstract float GetArmourBonus(float armour);
    public abstract float GetImmobilizeLevelBonus(float level);
    // The armour change as IBonusInfo shows it: null where it changes nothing
    public abstract float? PointBonus { get; }
    public abstract float? PercentageBonus { get; }
}

/// <summary>
/// A straightforward implementation of an armour bonus
/// bonus.x = bonus.x * Multiplier + Add
/// </summary>
public class SimpleArmourBonus : ArmourBonusBase, IArmourBonus
{
    public float ArmourAdd;
    public float ImmobilizeLevelAdd;

    public float ArmourMultiplier = 1.0f;
    public float ImmobilizeLevelMultiplier = 1.0f;

    public override float? PointBonus { get { return ArmourAdd != 0 ? ArmourAdd : (float?)null; } }
    public override float? PercentageBonus { get { return ArmourMultiplier != 1.0f ? (ArmourMultiplier - 1.0f) * 100.0f : (float?)null; } }

    public override float GetArmourBonus(float armour)
    {
        return Mathf.Max(0.0f, armour * ArmourMultiplier + ArmourAdd);
    }

    public override float GetImmobilizeLevelBonus(float level)
    {
        // For example, level 0.9 with multiplier 1 and add 0.2 gives 1.1, which is clamped to 1.
        return Mathf.Max(0.0f, Mathf.Min(1.0f, level * ImmobilizeLevelMultiplier + ImmobilizeLevelAdd));
    }
}
