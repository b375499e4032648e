/*
 * Each fixed update asks the shared target selection for the current target position. If there is
 * one, it hands that position to the cannon steering; with no target, the last aim is left as it
 * was.
 */
using System;
using UnityEngine;

[Serializable]
public class CannonFollowState : IntelligenceStateBase
{
    public ITargetSelectionState TargetSelectionState { get; set; }

    [ComponentReference]
    ICannonSteeringController CannonSteeringController;

    protected override void OnFixedUpdateState()
    {
        var targetPosition = TargetSelectionState.GetCurrentTargetPosition();

        if (targetPosition != null)
            CannonSteeringController.SetTargetPosition(targetPosition.Value);
    }

    protected override void OnRegister()
    {
        ComponentReference.Init(this);
    }
}
