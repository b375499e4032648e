/*
 * Damageable contract adding hit points, armour, what remains of each, damaged state and the
 * optional last damage amount.
 */
using UnityEngine;

public interface IDamageController : IDamageable
{
    float HitPoints { get; }

    float Armour { get; }

    float HitPointsLeft { get; }

    float ArmourLeft { get; }

    bool IsDamaged { get; }

    float? LastDamageAmount { get; }
}
