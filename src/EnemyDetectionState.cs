using Pathfinding;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.Serialization;

/// <summary>
/// State that detects enemies and sorts them by preference and distance
/// </summary>
[Serializable]
public class EnemyDetectionState : EnemyDetectionStateBase {
	[ComponentReference]
	private IAimController AimController;
	[ComponentReference]
	private ICannonTurnController CannonTurnController;
	[ComponentReference]
	private ICannonVerticalTurnController CannonVerticalTurnController;
	public List<ITargetSelectionState> ExcludeTargets;

    
    /// <summary> Valid unit set category for "ValidUnitSet" </summary>
    public UnitSet ValidUnitSet;
    protected FastUnitSet FastValidUnitSet;
    
    public UnitPreference[] UnitPreferences;
    private FastUnitPreference FastUnitPreference;
    public bool FilterHorizontalAngle;
	public bool FilterVerticalAngle;

    /// <summary> Enemy within ImmediateDistance is an immediate enemy ("determined by IsImmediateTarget").<br />
    /// Below 0, the striking distance is used </summary>
    public float _ImmediateDistance = -1f;

    /// <summary> Falloff multiplicator. <br />
    /// Beyond ImmediateDistance * ImmediateInverseFalloff an enemy is no longer immediate<br />
    /// Usage of ImmediateInverseFalloff > 1 is strongly recommended.<br />
    /// If this value is to close to 1, you will encounter slider behaviour due to inconsistent decision making </summary>
    public float ImmediateInverseFalloff = 1.2f;
    
    public float OuterImmediateDistance { get { return ImmediateDistance * Mathf.Max(1f, ImmediateInverseFalloff); } }

    /// <summary> Enemy within NearDistance is a near enemy ("determined by IsNearEnemy") </summary>
    [FormerlySerializedAs("AwarenessDistance")]
    public float NearDistance = 300;

    /// <summary> Falloff multiplicator. <br />
    /// A near target is kept until its distance exceeds NearDistance * NearDistanceInverseFalloff<br />
    /// Usage of NearDistanceInverseFalloff > 1 is strongly recommended.<br />
    /// If this value is to close to 1, you will encounter slider behaviour due to inconsistent decision making</summary>
    public float NearDistanceInverseFalloff = 1.2f;

    /// <summary> Enemy with a preferences equal or higher NearPreferenceBypass is always at (NearDistance * NearDistanceInverseFalloff) = Infinite (the immediate distance still applies) </summary>
    public int NearPreferenceBypass = 1;


    public float _MinHorizontalAngle;

    public float _MaxHorizontalAngle = -1;
    
    public float _MinVerticalAngle;

    public float _MaxVerticalAngle = -1;

    public EnemyDetectionState() {
        ExcludeTargets = new List<ITargetSelectionState>();
    }

	public virtual float ImmediateDistance {
        get {
            // < 0 = use strikingDistance
            return _ImmediateDistance < 0 ? AimController.StrikingDistance : _ImmediateDistance;
        }
    }

	protected override void OnEnter() {
		base.OnEnter();
        // Both caches are rebuilt on each entry, so edits made in the inspector take effect on the
        // next state entry.
        FastValidUnitSet = new FastUnitSet(ValidUnitSet);
        FastUnitPreference = new FastUnitPreference();
        for (int i = 0; i < UnitPreferences.Length; i++) {
            UnitPreference preference = UnitPreferences[i];
            FastUnitPreference.Add(preference);
        }
    }

    public override bool IsValidTarget(GameObject target) {
		if (target == null) return false;

        // A target currently held by a listed selection state is excluded, so separate selectors
        // pick different enemies.
        foreach (ITargetSelectionState state in ExcludeTargets) {
            GameObject stateTarget = state.GetCurrentTarget();
            if (stateTarget == target) return false;
        }

        // Check if this target is a valid target
        ITeamAssignment teamAssignment = target.GetComponent<ITeamAssignment>();
        IDeathController deathController = target.GetComponent<IDeathController>();
        IUnitClass unitClass = target.GetComponent<IUnitClass>();
        // An enemy with no team or death component passes those checks, but it must have a unit
        // class to be valid.
        return  (teamAssignment == null || teamAssignment.IsEnemy(GameObject)) &&
                (deathController == null || !deathController.IsDead) &&
                (unitClass != null && FastValidUnitSet.Contains(unitClass.UnitType, unitClass.MobilityType));
    }

    public override bool IsNearTarget(GameObject g) {
        float dist = Vector3.Distance(g.transform.position, GameObject.transform.position);
        // At or above NearPreferenceBypass, an enemy is near at any distance.
        return dist <= NearDistance || GetPreference(g) >= NearPreferenceBypass;
    }

    public override bool KeepNearTarget(GameObject g) {
        float dist = Vector3.Distance(g.transform.position, GameObject.transform.position);
        // Keeping uses the larger falloff radius, so a selected near target survives small moves
        // back and forth across NearDistance. Example: 300 × 1.2 means it is kept up to 360.
        return dist <= NearDistance * NearDistanceInverseFalloff || GetPreference(g) >= NearPreferenceBypass;
    }

    public override int GetPreference(GameObject g) {
        IUnitClass unit = g.GetComponent <IUnitClass >();
        if (unit == null) return 0;
        // Random per call, so repeated checks on one enemy can disagree when its weights are
        // mixed.
        return FastUnitPreference.GetValue(unit.UnitType, unit.MobilityType);
    }

    /// <summary>
    /// When the minimum is not below the maximum (defaults 0 and -1), the cannon's own limits
    /// apply.
    /// </summary>
    public float MinHorizontalAngle { get { return _MinHorizontalAngle >= _MaxHorizontalAngle ? CannonTurnController.CannonMinAngle : _MinHorizontalAngle;; } }
    public float MaxHorizontalAngle { get { return _MinHorizontalAngle >= _MaxHorizontalAngle ? CannonTurnController.CannonMaxAngle : _MaxHorizontalAngle;; } }

    public float MinVerticalAngle { get { return _MinVerticalAngle >= _MaxVerticalAngle ? CannonVerticalTurnController.CannonMinAngle : _MinVerticalAngle; } }
    public float MaxVerticalAngle { get { return _MinVerticalAngle >= _MaxVerticalAngle ? CannonVerticalTurnController.CannonMaxAngle : _MaxVerticalAngle; } }

    public override float GetImmediateTarget(GameObject g) {
        float dist = Vector3.Distance(g.transform.position, GameObject.transform.position);
        // Linear ramp from 1 at ImmediateDistance to 0 at OuterImmediateDistance. Example: 100 and
        // 120 at distance 110 give 0.5. A falloff of 1 or less makes the divisor 0.
        float ret = Mathf.Clamp((OuterImmediateDistance - dist) / (OuterImmediateDistance - ImmediateDistance), 0, 1);
        // Factor -> Anything outside of close-by falls off
    
        if (FilterHorizontalAngle) {
            ICannonTurnController turn = CannonTurnController;
            // A full-circle turret skips the angle filter.
            if (turn.CannonMaxAngle - turn.CannonMinAngle < 359.999f) {
                // The veritcal offset between enemy and this, leads the projectile to be fired even to points above the horizontal level.
                // For this state, we only care about horizontal range, so we clip of the upper and lower part
                Vector3 dir3 = g.transform.position - GameObject.transform.position;
                Vector3 dir2 = dir3;
                dir2.y = 0;
                dir2.Normalize();

                float angleCurrent = turn.GetCannonAngle(dir2);
                float angleSize = turn.CannonMaxAngle - turn.CannonMinAngle;

                // We create smooth transition between falloff both directions
                float falloffConeAngle = angleSize * 0.4f;

                // Bottom "falloff"
                ret *= Mathf.Clamp((angleCurrent - turn.CannonMinAngle + falloffConeAngle * 0.5f) / falloffConeAngle, 0, 1);
                // Upper "falloff"
                ret *= Mathf.Clamp((turn.CannonMaxAngle - angleCurrent + falloffConeAngle * 0.5f) / falloffConeAngle, 0, 1);
            }
        }

        if (FilterVerticalAngle) {
            ICannonVerticalTurnController turn = CannonVerticalTurnController;
            // A turret with the full 180-degree vertical range skips the filter.
            if (turn.CannonMaxAngle - turn.CannonMinAngle < 179.999f) {
                Vector3 dir3 = g.transform.position - GameObject.transform.position;

                float angleCurrent = turn.GetCannonVerticalAngle(dir3);
                float angleSize = turn.CannonMaxAngle - turn.CannonMinAngle;

                // We create smooth transition between falloff both directions
                float falloffConeAngle = angleSize * 0.4f;

                // Bottom "falloff"
                ret *= Mathf.Clamp((angleCurrent - turn.CannonMinAngle + falloffConeAngle * 0.5f) / falloffConeAngle, 0, 1);
                // Upper "falloff"
                ret *= Mathf.Clamp((turn.CannonMaxAngle - angleCurrent + falloffConeAngle * 0.5f) / falloffConeAngle, 0, 1);
            }
        }
        return ret;
    }

    public void AddExcludeTarget(ITargetSelectionState target) {
        ExcludeTargets.Add(target);
    }

    protected override void OnRegister() {
        ComponentReference.Init(this);
        base.OnRegister();
    }
}
