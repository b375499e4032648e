/*
 * Contract for taking damage with a piercing ident and linking to a parent damageable.
 */
using UnityEngine;

public interface IDamageable
{
    IDamageable ParentDamageable { get; }

    void AddDamage(float amount, ArmourPiercingIdent piercing);
}
