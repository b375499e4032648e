/*
 * Contract reporting death state and triggering death.
 */
using UnityEngine;

public interface IDeathController
{
    bool IsDead { get; }

    void Die();
}
