using System;
using UnityEngine;

/// <summary>
/// Drives toward the current target and stops within FollowDistance of it; a stopped vehicle
/// starts again only once the target is beyond 1.2 × FollowDistance. Without a target the last
/// steering commands stay.
/// </summary>
[Serializable]
public class TargetFollowState : IntelligenceStateBase
{
	public float FollowDistance = 10;

	[ComponentReference]
	private ISteeringController SteeringController;

	public ITargetSelectionState TargetSelectionState { get; set; }

	protected override void OnFixedUpdateState()
	{
		var targetPosition = TargetSelectionState.GetCurrentTargetPosition();
		if (targetPosition == null)
			return;

		var steer = SteeringController;
		var position = GameObject.transform.position;
		float distance = Vector3.Distance(targetPosition.Value, position);
		if (distance < FollowDistance * 1.2f && !steer.UseTargetPosition || distance < FollowDistance)
		{
			steer.SetTargetSpeed(0);
			steer.SetConstantTurn(0);
		}
		else
		{
			// Aims for 95% of FollowDistance from the target, just inside the stop radius.
			var direction = (targetPosition.Value - position).normalized;
			steer.SetTargetPosition(position + direction * Mathf.Max(0, distance - FollowDistance * 0.95f));
		}
	}

	protected override void OnRegister()
	{
		ComponentReference.Init(this);
	}
}
