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
		// A target with no unit class counts as non-artillery; it must still be an enemy to pass.
		IUnitClass component = g.GetComponent<IUnitClass>();
		return (component == null || (component.UnitType != UnitType.Artillery && component.UnitType != UnitType.HeavyArtillery && FastValidUnitSet.Contains(component.UnitType, component.MobilityType, true))) && this.TeamAssignment.IsEnemy(g);
	}

	public override bool IsValidTarget(GameObject target)
	{
		bool flag = base.IsValidTarget(target);
		// The filter applies only while HasNonArtillery is set, so artillery stays targetable when
		// nothing else is listed.
		if (this.HasNonArtillery)
		{
			flag = (flag && this.IsNonArtillery(target));
		}
		return flag;
	}

	protected override void DetectEnemies()
	{
		TargetManager instance = TargetManager.Instance;
		// The flag is recomputed before the base scan so its IsValidTarget calls see this pass's
		// value.
		this.HasNonArtillery = false;
		for (int i = 0; i < instance.ValidTargets.Count; i++)
		{
			GameObject g = instance.ValidTargets[i];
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
		this.TeamAssignment = base.GameObject.GetComponent<ITeamAssignment>();
	}
}
