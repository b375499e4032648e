/*
 * Contract for a damage amount, an optional range flag and value, and setting the amount.
 */
using UnityEngine;

public interface IAddDamageController
{
    float DamageAmount { get; }

    bool HasRange { get; }

    float DamageRange { get; }

    void SetDamageAmount(float amount);
}
