/*
 * Keeps one ally as the current target and answers distance and position queries about it, so
 * steering states can treat the chosen ally like any selected target. Each fixed update drops the
 * ally once the detection state stops reporting it as valid, then takes the first detected ally if
 * none is held.
 */
using System;
using UnityEngine;

[Serializable]
public class AllySelection : IntelligenceStateBase, ITargetSelectionState
{
    public GameObject AllyTarget;

    public IAllyDetectionState AllyDetection { get; set; }

    public GameObject GetCurrentTarget()
    {
        return AllyTarget;
    }

    public float? GetCurrentTargetDistance()
    {
        var target = GetCurrentTarget();
        if (target != null)
        {
            return Vector3.Distance(GameObject.transform.position, AllyTarget.transform.position);
        }
        else
        {
            return null;
        }
    }

    public Vector3? GetCurrentTargetPosition()
    {
        var target = GetCurrentTarget();
        if (target != null)
        {
            return target.transform.position;
        }
        else
        {
            return null;
        }
    }

    protected override void OnFixedUpdateState()
    {
        // Validity is checked before refilling, so an ally that became invalid is replaced in the
        // same update.
        if (!AllyDetection.IsValidAlly(AllyTarget))
        {
            AllyTarget = null;
        }
        if (AllyTarget == null && AllyDetection.AllyCount > 0)
        {
            AllyTarget = AllyDetection.GetFirstAlly();
        }
    }
}
