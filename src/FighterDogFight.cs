/*
 * Runs a fighter's dogfight as a nested state machine: OnRegister wires the Follow, DogeToSide and
 * DogeTurn sub-states to this object and to the shared Machine, then links each dodge state back
 * to Follow. Entering either dodge state stamps LastDogeTime in OnTransition, and ShouldFollow
 * reads that stamp to end the dodge after DogeDuration seconds. Follow steers toward the position
 * supplied by TargetSelectionState.
 */
using System;
using UnityEngine;

[Serializable]
public class FighterDogFight : IntelligenceStateBase
{
	public FollowState Follow;
	public DogeToSideState DogeToSide;
	public DogeTurnState DogeTurn;

	public ITargetSelectionState TargetSelectionState { get; set; }

	public float DogeDuration = 3;
	public float LastDogeTime = -1;

	/// <summary>
	/// True once DogeDuration seconds have passed since the last dodge began; with LastDogeTime 10
	/// and DogeDuration 3 it turns true when Time.time exceeds 13. The initial LastDogeTime of -1
	/// makes it true from the start.
	/// </summary>
	bool ShouldFollow()
	{
		return Time.time > LastDogeTime + DogeDuration;
	}

	IPlaneController PlaneController
	{
		get
		{
			return GameObject.GetComponent<IPlaneController>();
		}
	}

	bool ShouldDogeToSide()
	{
		return false;
	}

	bool ShouldDogeTurn()
	{
		return false;
	}

	protected override void OnTransition(IIntelligenceState sourceState, IIntelligenceState destState)
	{
		// Only entries into the dodge states restart the dodge timer; returning to Follow leaves
		// LastDogeTime unchanged.
		if (destState == DogeToSide || destState == DogeTurn)
		{
			LastDogeTime = Time.time;
		}
	}

	protected override void OnRegister ()
	{
		Follow.GameObject = GameObject;
		// The property's current value is copied here, so TargetSelectionState must be set before
		// registration; assigning it later does not reach Follow.
		Follow.TargetSelectionState = TargetSelectionState;
		Machine.RegisterState(this, Follow, true);

		DogeToSide.GameObject = GameObject;
		Machine.RegisterState(this, DogeToSide);

		DogeTurn.GameObject = GameObject;
		Machine.RegisterState(this, DogeTurn);

		Machine.RegisterTransition(DogeToSide, Follow, ShouldFollow);
		Machine.RegisterTransition(DogeTurn, Follow, ShouldFollow);

		Machine.RegisterTransition(Follow, DogeToSide, ShouldDogeToSide);
		Machine.RegisterTransition(Follow, DogeTurn, ShouldDogeTurn);
	}


	//################################
	[Serializable]
	public class FollowState : IntelligenceStateBase
	{
		public float DogFightSpeed = 120;
		public float MinDogFightAltitude = 50;
		public ITargetSelectionState TargetSelectionState { get; set; }
		IPlaneSteeringController SteeringController
		{
			get
			{
				return GameObject.GetComponent<IPlaneSteeringController>();
			}
		}

		ITurretFireController FireController
		{
			get
			{
				return GameObject.GetComponent<ITurretFireController>();
			}
		}

		ICannonAimController AimController
		{
			get
			{
				return GameObject.GetComponent<ICannonAimController>();
			}
		}

		IPlaneController PlaneController
		{
			get
			{
				return GameObject.GetComponent<IPlaneController>();
			}
		}

		protected override void OnFixedUpdateState()
		{
			var targetPosition = TargetSelectionState.GetCurrentTargetPosition();
			// A null position means there is no target, and the step returns without sending any
			// new direction or speed.
			if (targetPosition == null)
			{
				return;
			}
			var tPosition = targetPosition.Value;

			// The aim height is adjusted in two steps: while the plane is below
			// MinDogFightAltitude the aim point is lifted to at least that height, then it is
			// capped at 1.3 times cruise altitude. With cruise altitude 100, a plane at y 40
			// chasing a target at y 20 aims at y 50, and a target at y 200 is aimed at y 130.
			if (GameObject.transform.position.y < MinDogFightAltitude)
			{
				tPosition.y = Mathf.Max(tPosition.y, MinDogFightAltitude);
			}

			tPosition.y = Mathf.Min(tPosition.y, PlaneController.CruiseAltitude * 1.3f);

			// The direction is measured from the gun barrel rather than the plane's origin, so it
			// is the barrel that is pointed at the target.
			var direction = tPosition - FireController.BarrelPosition;

			SteeringController.SetTargetDirection(direction);
			SteeringController.SetTargetSpeed(DogFightSpeed);
		}
	}

	//##########################
	[Serializable]
	public class DogeToSideState : IntelligenceStateBase
	{
		public float DogeAngle = 80;

		IPlaneSteeringController SteeringController
		{
			get
			{
				return GameObject.GetComponent<IPlaneSteeringController>();
			}
		}


		protected override void OnEnter()
		{
			SteeringController.SetConstantPitch(0.0f);
			// Picks the roll side with roughly even odds, rolling to plus or minus DogeAngle with
			// pitch held at zero.
			if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
			{
				SteeringController.SetTargetRollAngle(DogeAngle);
			}
			else
			{
				SteeringController.SetTargetRollAngle(-DogeAngle);
			}
		}
	}


	//#################################
	[Serializable]
	public class DogeTurnState : IntelligenceStateBase
	{
		IPlaneSteeringController SteeringController
		{
			get
			{
				return GameObject.GetComponent<IPlaneSteeringController>();
			}
		}
	}
}
