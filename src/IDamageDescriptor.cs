/*
 * Contract applying damage to armour and hit points passed by reference, returning a float.
 */
using UnityEngine;

public interface IDamageDescriptor
{
    float AddDamage(float damage, ref float armour, ref float hitPoints);

    bool HasDamage(float damage);
}
