/*
 * Filters enemies for a secondary target selection. It rejects the master selection's current
 * target unless that target is the only nearby enemy, so the two selections tend to pick different
 * enemies.
 */
using System;
using UnityEngine;

[Serializable]
public class DependantEnemyDetectionState: EnemyDetectionState
{
	public DependantEnemyDetectionState()
	{
	}
	
	public TargetSelectionState MasterTargetSelectionState { get; set; }
	
	public override bool IsValidTarget (GameObject target)
	{
		if(MasterTargetSelectionState == null)
			return base.IsValidTarget(target);
		
		var masterTarget = MasterTargetSelectionState.GetCurrentTarget();
		return base.IsValidTarget(target) && (masterTarget == null || MasterTargetSelectionState.EnemyDetectionState.NearEnemyCount == 1 || target != masterTarget);
	}
}
