/*
 * Restricts valid targets to enemy non-artillery units whenever at least one such unit is among
 * the target manager's valid targets. Otherwise it falls back to the base rules. DetectEnemies
 * resets and recomputes that flag before running the base detection, and IsValidTarget reads the
 * flag for the rest of the pass.
 */
using System;
using UnityEngine;

[Serializable]
public class ArtilleryEnemyDetectionState : EnemyDetectionState
{
	public ArtilleryEnemyDetectionState()
	{
	}

	[ComponentReference]
	private ITeamAssignment TeamAssignment;

	private bool HasNonArtillery = false;

	private bool IsNonArtillery(GameObject g)
	{
		IUnitClass unitClass = g.GetComponent<IUnitClass>();
		// A target with no unit class counts as non-artillery. A classed target must also pass
		// FastValidUnitSet, and in every case it must be an enemy.
		return (unitClass == null || (unitClass.UnitType != UnitType.Artillery && unitClass.UnitType != UnitType.HeavyArtillery && FastValidUnitSet.Contains(unitClass.UnitType, unitClass.MobilityType, true))) && this.TeamAssignment.IsEnemy(g);
	}

	public override bool IsValidTarget(GameObject target)
	{
		bool isValid = base.IsValidTarget(target);
		if (this.HasNonArtillery)
		{
			isValid = (isValid && this.IsNonArtillery(target));
		}
		return isValid;
	}

	protected override void DetectEnemies()
	{
		TargetManager targetManager = TargetManager.Instance;
		this.HasNonArtillery = false;
		for (int i = 0; i < targetManager.ValidTargets.Count; i++)
		{
			GameObject g = targetManager.ValidTargets[i];
			if (this.IsNonArtillery(g))
			{
				this.HasNonArtillery = true;
				break;
			}
		}
		base.DetectEnemies();
	}

	protected override void OnRegister()
	{
		base.OnRegister();
		// IsNonArtillery dereferences this reference, so registration must run before any
		// detection.
		this.TeamAssignment = base.GameObject.GetComponent<ITeamAssignment>();
	}
}
