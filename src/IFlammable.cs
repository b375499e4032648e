/*
 * Contract for burning state and igniting from a source with an amount and piercing ident.
 */
using UnityEngine;

public interface IFlammable
{
    bool IsBurning { get; }

    void Ignite(GameObject source, float amount, ArmourPiercingIdent piercing);
}
