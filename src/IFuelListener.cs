/*
 * Callback notified of refuelling state and of an empty tank.
 */
using UnityEngine;

public interface IFuelListener
{
    void OnRefuel(bool isRefueling);

    void OnEmptyTank();
}
