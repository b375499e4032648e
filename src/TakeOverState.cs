/*
 * Takes over a target base: it lands on the current target through Landing, waits on the ground
 * for TakeOverDuration while the target's ITakeOverController runs the takeover, then hands off to
 * TakeOff. OnEnter points Landing and TakeOff at the target, and OnExit resets them and cancels an
 * unfinished takeover. Landing moves to TakeOff only once the plane is stopped on the ground and
 * IsTakingOver is false.
 */
using System;
using UnityEngine;

[Serializable]
public class TakeOverState : IntelligenceStateBase
{
	public LandingState Landing;
	public TakeOffState TakeOff;

	[ComponentReference] UnitIndicator UnitIndicator;

	public GameObject TakeOverTarget;
	float TakeOverUntil = -1;
	public float TakeOverDuration = 4f;
	public float TakeOverDistance = 30f;

	[ComponentReference] ITeamAssignment TeamAssignment;
	[ComponentReference] IPlaneController PlaneController;
	[ComponentReference] IVehicleController VehicleController;

	protected override void OnEnter()
	{
		TakeOverTarget = null;
		var target = TargetSelectionState.GetCurrentTarget();

		var takeOverController = target.GetComponent<ITakeOverController>();
		// Without a takeover controller the target is dropped, Landing and TakeOff are not pointed
		// at it, and base.OnEnter is skipped.
		if (takeOverController == null)
		{
			return;
		}
		TakeOverTarget = target;

		Landing.LandingBaseObject = TakeOverTarget;
		TakeOff.LandingBaseObject = TakeOverTarget;

		base.OnEnter();
	}

	protected override void OnExit()
	{
		base.OnExit();

		UnitIndicator.SetIndicator(ActivityIndicator.TakeOver, false);
		if (TakeOverTarget != null && TakeOverController != null
			&& TakeOverController.IsTakingOver(GameObject))
		{
			TakeOverController.CancelTakeOver(GameObject);
		}

		TakeOverTarget = null;

		Landing.LandingBaseObject = null;
		TakeOff.LandingBaseObject = null;
	}	

	protected override void OnFixedUpdateState ()
	{
		if (TakeOverTarget == null)
		{
			return;
		}

		var taking = TakeOverController.IsTakingOver(GameObject);
		var takingPossible = TakeOverController.CanTakeOver(GameObject, TeamAssignment);

		// Once the timer set at start has passed and the takeover is still running, it is
		// completed. Starting at time 10 with the default 4 seconds, completion comes on the first
		// step after 14.
		if (Time.time > TakeOverUntil && taking)
		{
			TakeOverController.TakeOver(GameObject, TeamAssignment);
			UnitIndicator.SetIndicator(ActivityIndicator.TakeOver, false);
		} 
		else if (!taking)
		{
			if (!takingPossible)
			{
				TakeOverUntil = -1;
			}
			else
			{
				// While no takeover runs, the timer is reset each step. A new takeover starts only
				// within TakeOverDistance of the target, below altitude 2 and at a speed under 3.
				TakeOverUntil = -1;

				var position = TakeOverTarget.transform.position;
				var distance = Vector3.Distance(position, GameObject.transform.position);
				if (distance < TakeOverDistance && PlaneController.Altitude < 2f && VehicleController.Speed < 3){
					TakeOverController.StartTakeOver(GameObject, TeamAssignment);
					UnitIndicator.SetIndicator(ActivityIndicator.TakeOver, true);
					TakeOverUntil = Time.time + TakeOverDuration;
				}
			}
		}
	}

	public bool IsTakingOver()
	{
		// True whenever a valid target is set and Landing is active, whether or not the controller
		// has started. This keeps ShouldTakeOff false until the target stops being valid or is
		// cleared.
		return Active && TakeOverTarget != null
			&& Landing.Active
				&& EnemyDetectionState.IsValidTarget (TakeOverTarget);
	}


	public bool CanTakeOver(GameObject target)
	{
		if (target == null)
		{
			return false;
		}
		var takeOverController = target.GetComponent<ITakeOverController>();
		var landingBase = target.GetComponent<ILandingBase>();

		// A target qualifies only if it is valid and has both a takeover controller that accepts
		// this object and team and a landing base that this team can reserve.
		return EnemyDetectionState.IsValidTarget(target)
			&& takeOverController != null
			&& takeOverController.CanTakeOver(GameObject, TeamAssignment)
				&& landingBase != null
				&& landingBase.CanReserve(GameObject, TeamAssignment.Team);
	}

	public bool CanTakeOver()
	{
		var firstTarget = TargetSelectionState.GetCurrentTarget();
		return CanTakeOver(firstTarget);
	}

	ILandingBase LandingBase
	{
		get
		{
			return TakeOverTarget.GetComponent<ILandingBase>();
		}
	}

	ITakeOverController TakeOverController
	{
		get
		{
			return TakeOverTarget.GetComponent<ITakeOverController>();
		}
	}

	public ITargetSelectionState TargetSelectionState { get; set; }
	public IEnemyDetectionState EnemyDetectionState { get; set; }


	bool ShouldTakeOff()
	{
		return PlaneController.Altitude < 2f && VehicleController.Speed < 3 && !IsTakingOver();
	}

	protected override void OnRegister ()
	{
		ComponentReference.Init(this);

		Landing.GameObject = GameObject;
		Machine.RegisterState(this, Landing, true);

		TakeOff.GameObject = GameObject;
		Machine.RegisterState(this, TakeOff);

		Machine.RegisterTransition(Landing, TakeOff, ShouldTakeOff);
	}
}
