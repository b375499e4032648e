/*
 * Callback receiving a damage amount and its armour-piercing ident.
 */
using UnityEngine;

public interface IDamageListener
{
    void OnDamage(float amount, ArmourPiercingIdent piercing);
}
