/*
 * Stops the vehicle once on entry by zeroing turn and target speed; nothing is set again while the
 * state stays active.
 */
using System;
using UnityEngine;

[Serializable]
public class HaltState : IntelligenceStateBase
{
    [ComponentReference]
    private ISteeringController SteeringController;

    protected override void OnEnter()
    {
        SteeringController.SetConstantTurn(0);
        SteeringController.SetTargetSpeed(0);
    }

    protected override void OnRegister()
    {
        ComponentReference.Init(this);
    }
}
