/*
 * Patrols a four-point loop around the selected target, computing the points on entry and then
 * letting PatrolState visit them in order.
 */
using System;
using UnityEngine;

[Serializable]
public class EscortPatrolState : PatrolState
{
    /// <summary>
    /// Captured once at registration, so the loop is aligned with the unit's own facing at that
    /// moment, not the target's.
    /// </summary>
    private Vector3 OriginalForward;

    public ITargetSelectionState TargetSelection { get; set; }

    protected override void OnEnter()
    {
        var target = TargetSelection.GetCurrentTarget();
        if (target == null)
        {
            // Without a target the old points stay and PatrolState's entry steps are skipped.
            return;
        }
        // Patrol points 20 meters in front of and behind the target's bounds,
        // 15 meters to either side
        Vector3 sideDirection = Quaternion.Euler(0, 90, 0) * OriginalForward;
        var targetBounds = target.GetComponentInChildren<Renderer>().bounds;
        // With forward +z and a target at the origin whose bounds span -5 to 5 on each axis, this
        // is (0,0,25), the rear point is (0,0,-25), and the side points add ±15 along x.
        Vector3 edgePosition = targetBounds.ClosestPoint(
            target.transform.position + OriginalForward * 100) + OriginalForward * 20;
        Vector3 edgeLeft = edgePosition + sideDirection * 15;
        Vector3 edgeRight = edgePosition - sideDirection * 15;
        Vector3 edgePosition2 = targetBounds.ClosestPoint(
            target.transform.position - OriginalForward * 100) - OriginalForward * 20;
        Vector3 edgeLeft2 = edgePosition2 + sideDirection * 15;
        Vector3 edgeRight2 = edgePosition2 - sideDirection * 15;

        PatrolPoints = new Vector3[]
        {
            edgeRight,
            edgeLeft,
            edgeLeft2,
            edgeRight2
        };
        base.OnEnter();
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        OriginalForward = GameObject.transform.forward;
    }
}
