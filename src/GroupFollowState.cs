/*
 * Moves a unit with its group: SelectNewTarget blends detected ally positions, pushes the result
 * away from allies of the listed keep-distance types and from near enemies, and OnUpdateState
 * steers to that point. The point is held until the unit gets close, re-evaluated once per
 * RetestDensityInterval, and replaced only when the new point differs by more than
 * MinGroupTargetDistance, so small shifts are not chased. OnEnter must run before SelectNewTarget,
 * since it builds the type set used there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class GroupFollowState : IntelligenceStateBase
{
    public float KeepDistance = 30;
    [FormerlySerializedAs("EnemyKeepDistance")]
    public float EnemyDistance = 200;
    public float FollowDistance = 20;

    public UnitType[] KeepDistanceTypes;
    public HashSet<UnitType> KeepDistanceTypeSet;

    public float GroupTargetTolerance = 15;
    public float MinGroupTargetDistance = 40;

    public bool HasGroupTarget;
    public Vector3 GroupTargetPosition;
    public float LastRetest = -1;
    public float RetestDensityInterval = 1;

    [ComponentReference]
    private ISteeringController SteeringController;

    public IEnemyDetectionState EnemyDetectionState { get; set; }
    public IAllyDetectionState AllyDetectionState { get; set; }

    public Vector3 SelectNewTarget()
    {
        var enemyDetection = EnemyDetectionState;
        var allyDetection = AllyDetectionState;
        if (allyDetection.AllyCount == 0)
        {
            return GameObject.transform.position;
        }

        // Average ally position, where closer allies have a higher weight
        Vector3 keepDistanceCenter = new Vector3();
        float keepDistanceDivider = 0;
        Vector3 otherDistanceCenter = new Vector3();
        float otherDistanceDivider = 0;
        // Weights are 1/distance with distance floored at 0.1, so an ally 5 m away counts four
        // times one 20 m away and no weight exceeds 10; this unit itself is skipped.
        for (int i = 0; i < allyDetection.AllyCount; i++)
        {
            var ally = allyDetection.Allies[i];
            if (ally == GameObject)
            {
                continue;
            }
            float distance = Vector3.Distance(GameObject.transform.position, ally.transform.position);
            if (distance < 0.1f)
            {
                distance = 0.1f;
            }
            float weightFactor = 1 / distance;

            var unitClass = ally.GetComponent<IUnitClass>();
            if (KeepDistanceTypeSet.Contains(unitClass.UnitType))
            {
                keepDistanceDivider += weightFactor;
                keepDistanceCenter += ally.transform.position * weightFactor;
            }
            else
            {
                otherDistanceDivider += weightFactor;
                otherDistanceCenter += ally.transform.position * weightFactor;
            }
        }
        // A zero weight sum means no ally of that group was seen, so the unit's own position
        // stands in rather than dividing by zero.
        if (keepDistanceDivider > 0)
        {
            keepDistanceCenter /= keepDistanceDivider;
        }
        else
        {
            keepDistanceCenter = GameObject.transform.position;
        }
        if (otherDistanceDivider > 0)
        {
            otherDistanceCenter /= otherDistanceDivider;
        }
        else
        {
            otherDistanceCenter = GameObject.transform.position;
        }
        Vector3 targetPosition = otherDistanceCenter;
        if (keepDistanceDivider > 0)
        {
            // The push is not normalized: it scales the offset from the keep-distance center by
            // the missing distance. With KeepDistance 30, that center 10 m from the unit and the
            // other-ally center 5 m from it, the point moves 20 × 5 = 100 m further out; at 30 m
            // or more nothing is added.
            float keepDistanceDelta = Mathf.Max(0, KeepDistance - Vector3.Distance(keepDistanceCenter, GameObject.transform.position));
            targetPosition += (targetPosition - keepDistanceCenter) * keepDistanceDelta;
        }

        if (enemyDetection.NearEnemyCount > 0)
        {
            Vector3 enemyCenter = new Vector3();
            float enemyDivider = 0;
            for (int i = 0; i < enemyDetection.NearEnemyCount; i++)
            {
                var enemy = enemyDetection.NearEnemies[i];
                float distance = Vector3.Distance(GameObject.transform.position, enemy.transform.position);
                if (distance <= 0.1f)
                {
                    distance = 0.1f;
                }
                float weightFactor = 1 / distance;
                enemyDivider += weightFactor;
                enemyCenter += enemy.transform.position * weightFactor;
            }
            if (enemyDivider > 0)
            {
                enemyCenter /= enemyDivider;
            }

            float enemyDelta = Mathf.Max(0, EnemyDistance - Vector3.Distance(targetPosition, enemyCenter));
            // Here the direction is normalized, so with EnemyDistance 200 and the enemy center 150
            // m from the point, the point moves 50 m straight away; if the two coincide the zero
            // direction adds nothing.
            targetPosition += (targetPosition - enemyCenter).normalized * enemyDelta;
        }

        return targetPosition;
    }

    protected override void OnEnter()
    {
        if (KeepDistanceTypes == null)
        {
            KeepDistanceTypes = new UnitType[0];
        }
        KeepDistanceTypeSet = new HashSet<UnitType>(KeepDistanceTypes);
    }

    protected override void OnUpdateState()
    {
        var allyDetection = AllyDetectionState;
        if (HasGroupTarget)
        {
            // Filter out ally targets when close to them
            float distance = Vector3.Distance(GameObject.transform.position, GroupTargetPosition);
            if (distance < GroupTargetTolerance)
            {
                HasGroupTarget = false;
            }
        }

        // A fresh point is kept only beyond FollowDistance × 1.05, 21 m with the default 20, so
        // the stop check below cannot drop it on the same update.
        if (!HasGroupTarget && allyDetection.AllyCount > 0)
        {
            HasGroupTarget = true;
            GroupTargetPosition = SelectNewTarget();
            float distance = Vector3.Distance(GameObject.transform.position, GroupTargetPosition);
            HasGroupTarget = distance > FollowDistance * 1.05f;
            LastRetest = Time.time;
        }

        // Retests adopt the new point only if it moved more than MinGroupTargetDistance, 40 m by
        // default.
        if (HasGroupTarget && (Time.time - LastRetest) > RetestDensityInterval)
        {
            LastRetest = Time.time;
            Vector3 newTargetPosition = SelectNewTarget();
            if (Vector3.Distance(newTargetPosition, GroupTargetPosition) > MinGroupTargetDistance)
            {
                GroupTargetPosition = newTargetPosition;
            }
        }

        var steering = SteeringController;
        float thisDistance = Vector3.Distance(GameObject.transform.position, GroupTargetPosition);
        if (thisDistance < FollowDistance)
        {
            HasGroupTarget = false;
        }
        // Without a group target the unit stops and stops turning.
        if (HasGroupTarget)
        {
            steering.SetTargetPosition(GroupTargetPosition);
        }
        else
        {
            steering.SetTargetSpeed(0);
            steering.SetConstantTurn(0);
        }
    }

    protected override void OnRegister()
    {
        // References are filled before the base registration runs.
        ComponentReference.Init(this);
        base.OnRegister();
    }
}
