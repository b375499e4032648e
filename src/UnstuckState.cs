/*
 * Backs the vehicle straight up while StuckDetection reports it stuck, and clears that flag itself
 * after 8 seconds in this state, or when the obstacle is no longer detected or is more than 8 m
 * away.
 */
using System;
using UnityEngine;

[Serializable]
public class UnstuckState : IntelligenceStateBase
{
    public float ReverseSpeedRatio = 0.3f;

    public StuckDetectionState StuckDetection { get; set; }

    [ComponentReference]
    private IVehicleController VehicleController;
    [ComponentReference]
    private ISteeringController SteeringController;
    [ComponentReference]
    private CollisionAvoidanceEnhancement CollisionAvoidanceEnhancement;

    private float StartTime = -1;

    protected override void OnEnter()
    {
        StartTime = Time.time;
    }

    protected override void OnUpdateState()
    {
        // After the reset the update returns without steering commands until a transition leaves
        // this state.
        if (!StuckDetection.IsStuck)
        {
            return;
        }
        // With MaxSpeed 20 and the default ratio 0.3, the target speed is -6.
        SteeringController.SetTargetSpeed(-VehicleController.MaxSpeed * ReverseSpeedRatio);
        SteeringController.SetConstantTurn(0);

        // Stop reversing after 8 seconds,
        // or when the obstacle is gone or far enough away
        var collisionAvoidance = CollisionAvoidanceEnhancement;
        if (Time.time - StartTime > 8 || !collisionAvoidance.LastHitResult || collisionAvoidance.LastHit.distance > 8)
        {
            StuckDetection.ResetStuck();
        }
    }

    protected override void OnRegister()
    {
        ComponentReference.Init(this);
    }
}
