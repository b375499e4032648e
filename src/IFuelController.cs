/*
 * Contract for fuel level and state, turning fuel use on or off, and the Refueling and Refuel
 * calls.
 */
using UnityEngine;

public interface IFuelController
{
    bool HasFuel { get; }

    bool IsRefueling { get; }

    float FuelLevel { get; }

    bool CanRefuel { get; }

    bool UsingFuel { get; }

    void UseFuel(bool use);

    void Refueling();

    void Refuel();
}
