/*
 * Contract for ammunition capacity, rounds left, resupply state, adding rounds, and using one with
 * a bool result.
 */
using UnityEngine;

public interface IAmmoController
{
    int AmmoCapacity { get; }

    int AmmoLeft { get; }

    bool HasAmmo { get; }

    bool CanSupply { get; }

    bool IsResupplying { get; }

    void SupplyAmmo(int count);

    bool UseAmmo();
}
