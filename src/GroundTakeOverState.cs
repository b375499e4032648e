/*
 * Keeps the entry target only if it carries an ITakeOverController, so TargetSelection must be set
 * before the state is entered. Each fixed tick steers toward the base until within
 * TakeOverDistance and then halts. Once nearly stopped and allowed, it starts a capture with a
 * deadline, and completes it on a later tick after that deadline. Exit clears the indicator and
 * cancels a running capture.
 */
using System;
using UnityEngine;

/// <summary>
/// Drives onto the targeted enemy base, holds a capture for TakeOverDuration seconds while standing
/// within TakeOverDistance, and completes it; leaving the state cancels a running capture.
/// </summary>
[Serializable]
public class GroundTakeOverState : IntelligenceStateBase
{
	[ComponentReference] UnitIndicator UnitIndicator;
	[ComponentReference] ITeamAssignment TeamAssignment;
	[ComponentReference] ISteeringController SteeringController;
	[ComponentReference] IVehicleController VehicleController;

	public GameObject TakeOverTarget;
	/// <summary>
	/// -1 means no capture is running; a start sets it to Time.time + TakeOverDuration.
	/// </summary>
	float TakeOverUntil = -1;
	public float TakeOverDuration = 4f;
	public float TakeOverDistance = 30f;

	public ITargetSelectionState TargetSelection { get; set; }

	ITakeOverController TakeOverController
	{
		// Looked up on every read, so callers check TakeOverTarget for null first.
		get { return TakeOverTarget.GetComponent<ITakeOverController>(); }
	}

	protected override void OnEnter()
	{
		TakeOverTarget = null;
		TakeOverUntil = -1;
		var target = TargetSelection.GetCurrentTarget();
		if (target != null && target.GetComponent<ITakeOverController>() != null)
			TakeOverTarget = target;
	}

	protected override void OnExit()
	{
		if (UnitIndicator != null)
			UnitIndicator.SetIndicator(ActivityIndicator.TakeOver, false);
		if (TakeOverTarget != null && TakeOverController.IsTakingOver(GameObject))
			TakeOverController.CancelTakeOver(GameObject);
		TakeOverTarget = null;
	}

	protected override void OnFixedUpdateState()
	{
		if (TakeOverTarget == null)
			return;

		var controller = TakeOverController;
		var taking = controller.IsTakingOver(GameObject);
		var position = TakeOverTarget.transform.position;
		var distance = Vector3.Distance(position, GameObject.transform.position);

		// Inside the range, zero speed and turn take the steering out of position mode so the unit
		// stops on the base.
		if (distance >= TakeOverDistance)
			SteeringController.SetTargetPosition(position);
		else
		{
			SteeringController.SetTargetSpeed(0);
			SteeringController.SetConstantTurn(0);
		}

		// Example: a capture started at time 10 with duration 4 completes on the first tick after
		// 14.
		if (taking && Time.time > TakeOverUntil)
		{
			controller.TakeOver(GameObject, TeamAssignment);
			if (UnitIndicator != null)
				UnitIndicator.SetIndicator(ActivityIndicator.TakeOver, false);
		}
		else if (!taking)
		{
			TakeOverUntil = -1;
			// The unit must be within range and moving slower than 3 km/h in either direction.
			if (controller.CanTakeOver(GameObject, TeamAssignment)
				&& distance < TakeOverDistance && Mathf.Abs(VehicleController.Speed) < 3)
			{
				controller.StartTakeOver(GameObject, TeamAssignment);
				if (UnitIndicator != null)
					UnitIndicator.SetIndicator(ActivityIndicator.TakeOver, true);
				TakeOverUntil = Time.time + TakeOverDuration;
			}
		}
	}

	/// <summary>
	/// True while this state holds a base that its team can still take.
	/// </summary>
	public bool IsTakingOver()
	{
		return Active && TakeOverTarget != null
			&& (TakeOverController.IsTakingOver(GameObject) || TakeOverController.CanTakeOver(GameObject, TeamAssignment));
	}

	protected override void OnRegister()
	{
		ComponentReference.Init(this);
	}
}
