using System;
using UnityEngine;

/// <summary>
/// Stands and turns the hull toward where the cannon points (the cannon layers aim it at the
/// target), so a gun with a narrow traverse comes to bear.
/// </summary>
[Serializable]
public class TurnInPlaceState : IntelligenceStateBase
{
	[ComponentReference]
	private ISteeringController SteeringController;
	[ComponentReference]
	private ICannonSteeringController CannonSteeringController;

	protected override void OnFixedUpdateState()
	{
		var direction = CannonSteeringController.CannonDirection;
		direction.y = 0;
		if (direction.sqrMagnitude > 0.0001f)
			SteeringController.SetTargetDirection(direction);
		SteeringController.SetTargetSpeed(0);
	}

	protected override void OnRegister()
	{
		ComponentReference.Init(this);
	}
}
