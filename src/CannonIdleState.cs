/*
 * On entry, points the cannon straight ahead in local space and holds fire. No per-update
 * behaviour is defined, so the pose lasts until another state changes it.
 */
using System;
using UnityEngine;

[Serializable]
public class CannonIdleState : IntelligenceStateBase
{
	public CannonIdleState()
	{
	}

	protected override void OnEnter()
	{
		this.CannonSteeringController.SetLocalTargetDirection(Vector3.forward);
		this.CannonSteeringController.SetFireMode(FireMode.HoldFire);
	}

	protected override void OnRegister()
	{
		ComponentReference.Init(this);
	}

	[ComponentReference]
	private ICannonSteeringController CannonSteeringController;
}
