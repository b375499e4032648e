/*
 * Steers through PatrolPoints in a loop: entry snaps every point to the active terrain height and
 * aims at the first point, and each fixed update moves on to the next point once the unit is
 * within PatrolDistance.
 */
using System;
using UnityEngine;

[Serializable]
public class PatrolState : IntelligenceStateBase
{
    public float PatrolDistance = 10;

    public Vector3[] PatrolPoints;
    public int CurrentPointIndex = 0;

    [ComponentReference]
    private ISteeringController SteeringController;

    private void OnPatrolPointChange()
    {
        if (PatrolPoints.Length > 0)
        {
            SteeringController.SetTargetPosition(PatrolPoints[CurrentPointIndex]);
        }
    }

    protected override void OnEnter()
    {
        for (int i = 0; i < PatrolPoints.Length; i++)
        {
            Vector3 point = PatrolPoints[i];
            if (Terrain.activeTerrain != null)
            {
                // SampleHeight is relative to the terrain, so the terrain's own y is added to get
                // a world height.
                point.y = Terrain.activeTerrain.SampleHeight(point) + Terrain.activeTerrain.transform.position.y;
            }
            PatrolPoints[i] = point;
        }
        CurrentPointIndex = 0;
        // Entry always restarts the loop from the first point.
        OnPatrolPointChange();
    }

    protected override void OnFixedUpdateState()
    {
        if (PatrolPoints.Length == 0)
        {
            return;
        }
        var point = PatrolPoints[CurrentPointIndex];
        float distance = Vector3.Distance(GameObject.transform.position, point);
        if (distance < PatrolDistance)
        {
            CurrentPointIndex++;
            // Wraps to the start: with four points, leaving index 3 goes back to 0.
            if (CurrentPointIndex >= PatrolPoints.Length)
            {
                CurrentPointIndex = 0;
            }
            OnPatrolPointChange();
        }
    }

    protected override void OnRegister()
    {
        ComponentReference.Init(this);
        // Falls back to empty when unset so OnEnter and the update can index the array without a
        // null check.
        if (PatrolPoints == null)
        {
            PatrolPoints = new Vector3[0];
        }
    }
}
