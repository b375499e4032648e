using System;
using UnityEngine;
using Pathfinding;

[Serializable]
public class ReturnToBaseState : IntelligenceStateBase
{
    [ComponentReference]
    IRespawnBase RespawnBase;
    [ComponentReference]
    ISteeringController SteeringController;

    protected override void OnEnter()
    {
        // Without a respawn base the steering target is left unchanged, so the mine keeps its last
        // destination.
        if (RespawnBase != null)
        {
            SteeringController.SetTargetPosition(RespawnBase.RespawnPosition);
        }
    }

    protected override void OnRegister()
    {
        ComponentReference.Init(this);
    }
}
