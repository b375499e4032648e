using UnityEngine;

/// <summary>
/// Scales the damage by Multiplier and takes it from the armour first, then from the hit points.
/// Holds no per-target state, so one instance serves many armour and piercing pairs.
/// </summary>
public class StandardDamageDescriptor : IDamageDescriptor
{
    public float Multiplier = 1.0f;

    /// <summary>
    /// Returns the damage actually dealt: for example 30 with Multiplier 0.5 on 10 armour and 20 hit
    /// points leaves 0 armour and 15 hit points and returns 15.
    /// </summary>
    public float AddDamage(float damage, ref float armour, ref float hitPoints)
    {
        float left = Mathf.Max(damage * Multiplier, 0.0f);

        float fromArmour = Mathf.Min(left, armour);
        armour -= fromArmour;
        left -= fromArmour;

        float fromHitPoints = Mathf.Min(left, hitPoints);
        hitPoints -= fromHitPoints;

        return fromArmour + fromHitPoints;
    }

    /// <summary>
    /// Whether a hit of this amount penetrates at all.
    /// </summary>
    public bool HasDamage(float damage)
    {
        return damage * Multiplier > 0.0f;
    }
}
