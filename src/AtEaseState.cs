using System;
using UnityEngine;

/// <summary>
/// Idle while there is no target: a vehicle drives toward a point 500 ahead of where and how it
/// started, the cannon turns to local forward and holds fire. Stationary guns have no steering and
/// only rest their cannon.
/// </summary>
[Serializable]
public class AtEaseState : IntelligenceStateBase
{
	[ComponentReference]
	private ISteeringController SteeringController;
	[ComponentReference]
	private ICannonSteeringController CannonSteeringController;

	private Vector3 OriginalPosition;
	private Vector3 OriginalForward;

	public ITargetSelectionState TargetSelection { get; set; }

	protected override void OnEnter()
	{
		if (CannonSteeringController != null)
		{
			CannonSteeringController.SetLocalTargetDirection(Vector3.forward);
			CannonSteeringController.SetFireMode(FireMode.HoldFire);
		}
	}

	protected override void OnFixedUpdateState()
	{
		if (SteeringController != null)
			SteeringController.SetTargetPosition(OriginalPosition + OriginalForward * 500);
	}

	/// <summary>
	/// Registration happens in the brain's Start, so the pose kept here is the spawn pose.
	/// </summary>
	protected override void OnRegister()
	{
		ComponentReference.Init(this);
		OriginalPosition = GameObject.transform.position;
		OriginalForward = GameObject.transform.forward;
	}
}
