/*
 * Keeps the unit near a selected target: beyond FollowDistance it steers to the target's position,
 * inside it the unit stops and stops turning.
 */
using System;
using UnityEngine;

[Serializable]
public class EscortState : IntelligenceStateBase
{
    public float FollowDistance = 10;

    [ComponentReference]
    private ISteeringController SteeringController;
    public ITargetSelectionState TargetSelection { get; set; }

    protected override void OnFixedUpdateState()
    {
        var targetPos = TargetSelection.GetCurrentTargetPosition();
        // With no target, no steering command is given this update.
        if (targetPos == null)
        {
            return;
        }
        float distance = Vector3.Distance(GameObject.transform.position, targetPos.Value);
        if (distance < FollowDistance)
        {
            SteeringController.SetTargetSpeed(0);
            SteeringController.SetConstantTurn(0);
        }
        else
        {
            SteeringController.SetTargetPosition(targetPos.Value);
        }
    }

    protected override void OnRegister()
    {
        ComponentReference.Init(this);
    }
}
