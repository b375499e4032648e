/*
 * An AI state that, on each update, detonates the unit once its current target is closer than
 * ExplodeDistance; the owner assigns TargetSelection before registering the state.
 */
using Pathfinding;
using System;
using UnityEngine;

[Serializable]
public class ExplodeNearTargetState : IntelligenceStateBase
{
    [ComponentReference]
    IExplosive Explosive;
    public float ExplodeDistance = 5.0f;

    public TargetSelectionState TargetSelection { get; set; }

    protected override void OnUpdateState()
    {
        GameObject currentTarget = TargetSelection.GetCurrentTarget();
        // Does nothing while no target is selected; the comparison is strict, so a target at
        // exactly 5 units does not trigger it.
        if (currentTarget == null)
        {
            return;
        }
        float distance = Vector3.Distance(currentTarget.transform.position, GameObject.transform.position);
        if(distance < ExplodeDistance)
        {
            Explosive.Explode();
        }
    }

    protected override void OnRegister()
    {
        ComponentReference.Init(this);
    }
}
