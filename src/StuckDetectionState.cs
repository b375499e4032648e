/*
 * Latches a stuck flag when the collision-avoidance probe reports an obstacle closer than
 * StuckDistance while the vehicle's speed is below 2; the flag stays set until ResetStuck clears
 * it.
 */
using System;
using UnityEngine;

[Serializable]
public class StuckDetectionState : IntelligenceStateBase
{
    public float StuckDistance = 2;
    public bool IsStuck = false;

    [ComponentReference]
    private CollisionAvoidanceEnhancement CollisionAvoidanceEnhancement;
    [ComponentReference]
    private IVehicleController VehicleController;

    protected override void OnUpdateState()
    {
        // Once latched, no check runs, so only ResetStuck can clear the flag.
        if (IsStuck)
        {
            return;
        }

        var collisionAvoidance = CollisionAvoidanceEnhancement;
        if (collisionAvoidance.LastHitResult && collisionAvoidance.LastHit.distance < StuckDistance && VehicleController.Speed < 2)
        {
            IsStuck = true;
        }
    }

    protected override void OnRegister()
    {
        ComponentReference.Init(this);
    }

    public void ResetStuck()
    {
        IsStuck = false;
    }
}
