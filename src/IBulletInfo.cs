/*
 * Contract for bullet damage, an optional damage range and an optional armour-piercing ident.
 */
using UnityEngine;

public interface IBulletInfo
{
    float DamageAmount { get; }

    float? DamageRange { get; }

    ArmourPiercingIdent? ArmourPiercing_ { get; }
}
