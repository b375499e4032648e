/*
 * A steering state that reverses the vehicle at full speed with no turning, and switches off
 * UnitSteeringController's enhancements while active, restoring them on exit.
 */
using System;
using UnityEngine;

#region BackOffState
[Serializable]
public class BackOffState : IntelligenceStateBase
{
    [ComponentReference]
    private ISteeringController SteeringController;
    [ComponentReference]
    private IVehicleController VehicleController;

    protected override void OnEnter()
    {
        SteeringController.SetTargetSpeed(-VehicleController.MaxSpeed);
        SteeringController.SetConstantTurn(0);

        GameObject.GetComponent<UnitSteeringController>().UseEnhancements = false;
    }

    protected override void OnExit()
    {
        GameObject.GetComponent<UnitSteeringController>().UseEnhancements = true;

    }

    /// <summary>
    /// Fills the [ComponentReference] fields at registration so OnEnter can use them.
    /// </summary>
    protected override void OnRegister()
    {
        ComponentReference.Init(this);
    }
}
#endregion
