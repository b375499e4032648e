/*
 * Contract to start and stop firing and report readiness and firing state.
 */
using UnityEngine;

public interface IFireController
{
    void Fire();

    void CeaseFire();

    bool IsReady { get; }

    bool IsFiring { get; }
}
