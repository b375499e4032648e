using UnityEngine;
using UnityEngine.Serialization;

/// <summary> State that assigns target(s) based on detected enemies </summary>
public abstract class TargetSelectionStateBase : IntelligenceStateBase, ITargetSelectionState {
    public IEnemyDetectionState EnemyDetectionState { get; set; }

    [FormerlySerializedAs("SoftTarget")]
    public GameObject FarTarget;
    [FormerlySerializedAs("Target")]
    public GameObject NearTarget;

    public GameObject ImmediateTarget;

    /// <summary> Allow selection of far targets </summary>
    [FormerlySerializedAs("AllowSoftTarget")]
    public bool AllowFarTarget;
    /// <summary> Allow selection of immediate targets </summary>
    public bool AllowImmediateTarget;
    /// <summary>
    /// Allow targets to update to a closer target, before the target is dead <br />
    /// This can cause periodic updates of behaviour and can prevent the unit from deciding otherwise
    /// </summary>
    public bool AllowReassign;
    /// <summary> Reassign target, if new target is closer by this ratio </summary>
    public float ReassignRatio = 0.8f;
    /// <summary> Only reassign if distance if bigger than this amount </summary>
    public float MinReassignDistance = 5;


    /// <summary>
    /// Priority order is immediate, then near, then far.
    /// </summary>
    public GameObject GetCurrentTarget() {
        GameObject tar = GetImmediateTarget();
        if (tar != null) return tar;

        tar = GetNearTarget();
        if (tar != null) return tar;

        tar = GetFarTarget();
        if (tar != null) return tar;
        return null;
    }

    /// <summary> Internal value, changing the target via this            no effects automatically </summary>
    public virtual GameObject GetImmediateTarget(){ return ImmediateTarget; }

    /// <summary> Internal value, changing the target via this            no effects automatically </summary>
    public virtual GameObject GetNearTarget() { return NearTarget; }

    /// <summary> Public value, changing the target via this position correctly calculate distances below</summary>
    public virtual GameObject GetFarTarget() { return FarTarget; }

    /// <summary> Return the target position for the given target </summary>
    /// <returns> Target position, if target is present. Otherwise null </returns>
    public abstract Vector3? GetTargetPosition(GameObject target);

    /// <summary> Get distance from this to target </summary>
    /// <returns> distance from this unit to target position, if target is present. Otherwise null</returns>
    public float? GetTargetDistance(GameObject target) {
        Vector3 position = GameObject.transform.position;
        Vector3? targetPosition = GetTargetPosition(target);
        // Null when the target has no position, which lets callers propagate null.
        return targetPosition == null ? null : (float?)Vector3.Distance(position, targetPosition.Value);
    }

    /// <summary> Get distance from this to current primary target </summary>
    public float? GetCurrentTargetDistance() {
        GameObject currTarget = GetCurrentTarget();
        return currTarget == null ? null : GetTargetDistance(currTarget);
    }

    /// <summary> Get position from current enemy </summary>
    public virtual Vector3? GetCurrentTargetPosition() {
        GameObject target = GetCurrentTarget();
        Vector3? targ = (target == null ? null : GetTargetPosition(target));
        return targ;
    }



    protected GameObject SelectNewImmediateTarget() {
        return EnemyDetectionState.GetFirstImmediateEnemy();
    }

    protected GameObject SelectNewNearTarget() {
        return EnemyDetectionState.GetFirstNearEnemy();
    }

    protected GameObject SelectNewFarTarget() {
        return EnemyDetectionState.GetFirstFarEnemy();
    }

    protected override void OnUpdateState() {
        IEnemyDetectionState state = EnemyDetectionState;
        if (ImmediateTarget != null) {
            // Dropping a stale target comes before selection, so a replacement can be picked
            // within the same update.
            if (!state.IsValidTarget(ImmediateTarget) || !state.KeepImmediateTarget(ImmediateTarget)) ImmediateTarget = null;
        }

        if (NearTarget != null) {
            if (!state.IsValidTarget(NearTarget) || !state.KeepNearTarget(NearTarget)) NearTarget = null;
        }

        if (FarTarget != null) {
            if (!state.IsValidTarget(FarTarget)) FarTarget = null;
        }

        if (AllowImmediateTarget && ImmediateTarget == null && state.ImmediateEnemyCount > 0) {
            GameObject go = SelectNewImmediateTarget();
            if (go != null) {
                ImmediateTarget = go;
                // With no near target, the immediate target is also set as the near and far
                // targets.
                if (NearTarget == null) {
                    NearTarget = ImmediateTarget;
                    FarTarget = ImmediateTarget;
                }
            }
        }

        // Near
        if (NearTarget == null && state.NearEnemyCount > 0) {
            GameObject go = SelectNewNearTarget();
            if (go != null) {
                NearTarget = go;
                FarTarget = go;
            }
        }

        // When no NearTarget is set, the ratio becomes null and the comparison is false, so no
        // reassign happens.
        if (AllowReassign && state.NearEnemyCount > 0) {
            float? tardist = GetTargetDistance(NearTarget);
            float? newdist = GetTargetDistance(state.NearEnemies[0]);
            float? ratio = newdist / tardist;
            // Example: with the current target at 100 and a candidate at 70, the ratio is 0.7,
            // below 0.8, so the target switches if 70 is above MinReassignDistance.
            if (ratio < ReassignRatio && newdist > MinReassignDistance) {
                GameObject go = SelectNewNearTarget();
                if (go != null) {
                    NearTarget = go;
                    FarTarget = go;
                }
            }
        }

        // Far targets are only chosen while no near or immediate target has filled FarTarget.
        if (AllowFarTarget && FarTarget == null && state.FarEnemyCount > 0) {
            GameObject go = SelectNewFarTarget();
            if (go != null) {
                FarTarget = go;
            }
        }
    }
}
