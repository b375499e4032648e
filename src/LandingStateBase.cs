/*
 * Drives a landing as two sub-states: DoLanding flies a two-waypoint approach and reserves the
 * base, and Rebound climbs back above it to cruise altitude. OnEnter gives both sub-states the
 * landing base chosen by GetLandingBase and OnExit clears it, so they may only read LandingBase
 * while this state is active. ShouldRebound aborts the approach when the base is taken or cannot
 * be reserved at close range. ShouldRetry returns to the approach once the base is open again or
 * the plane is far away.
 */
using System;
using UnityEngine;


public abstract class LandingStateBase : IntelligenceStateBase
{	protected abstract ILandingBase GetLandingBase();

	public ReboundState Rebound;
	public DoLandingState DoLanding;

	[ComponentReference] IVehicleController VehicleController;
	[ComponentReference] ITeamAssignment TeamAssignment;

	bool ShouldRebound()
	{
		var lb = GetLandingBase();
		var distance = DoLanding.GetLandingDistance();

		// Rebound needs all of the following: an active approach, a distance within
		// ReserveDistance, the base held by another object or refusing a reservation, and a speed
		// above 18.
		return DoLanding.Active && distance <= DoLanding.ReserveDistance 
			&& ((lb.Occupied && lb.OccupyingTarget != GameObject) || ! lb.CanReserve(GameObject, TeamAssignment.Team))
			&& VehicleController.Speed > 18;
	}

	bool ShouldRetry()
	{
		ILandingBase landingBase = GetLandingBase();
		var distance = DoLanding.GetLandingDistance();

		// Because && binds tighter than ||, this reads: distance beyond ReserveDistance, or the
		// base free or reservable while speed is above 18.
		return Rebound.Active && (distance > DoLanding.ReserveDistance 
			|| (!landingBase.Occupied || landingBase.CanReserve(GameObject, TeamAssignment.Team))
				&& VehicleController.Speed > 18)
		;
	}


	protected override void OnEnter()
	{
		var lb = GetLandingBase();

		DoLanding.LandingBase = lb;
		Rebound.LandingBase = lb;
	}

	protected override void OnExit()
	{
		DoLanding.LandingBase = null;
		Rebound.LandingBase = null;
	}

	protected override void OnRegister ()
	{
		ComponentReference.Init(this);
		DoLanding.GameObject = GameObject;
		Machine.RegisterState(this, DoLanding);

		Rebound.GameObject = GameObject;
		Machine.RegisterState(this, Rebound);

		Machine.RegisterTransition(DoLanding, Rebound, ShouldRebound);
		Machine.RegisterTransition(Rebound, DoLanding, ShouldRetry);
	}


	[Serializable]
	public class DoLandingState : IntelligenceStateBase
	{
		public float LandAltitude = 50;
		public float LandRunway = 280;
		public float ReserveDistance = 130;
		public ILandingBase LandingBase;

		[ComponentReference] IPlaneSteeringController SteeringController;
		[ComponentReference] ITurnController TurnController;
		[ComponentReference] ITeamAssignment TeamAssignment;
		[ComponentReference] IVehicleController VehicleController;
		[ComponentReference] IEngineController EngineController;
		[ComponentReference] IPlaneController PlaneController;

		protected override void OnEnter()
		{
			var waypoints = new WayPoint[2];

			var landPosition = LandingBase.LandPosition;
			var landDirection = LandingBase.LandDirection;
			landDirection.Normalize();
			var landDirection2D = landDirection;
			landDirection2D.y = 0;
			landDirection2D.Normalize();

			// The first waypoint lies LandRunway units behind the touchdown point along the
			// flattened landing direction, at height LandAltitude. With touchdown at (0,0,0), a
			// direction of (0,0,1) and the default values, it is (0,50,-280).
			waypoints[0] = new WayPoint(landPosition - landDirection2D * LandRunway, 60, true, false);
			waypoints[0].Position.y = LandAltitude;
			waypoints[1] = new WayPoint(landPosition, 30, false, true);

			SteeringController.SetWayPoints(waypoints);

			// The concrete PlaneSteeringController must be present; its enhancements stay off for
			// the whole approach, and OnExit turns them back on.
			GameObject.GetComponent<PlaneSteeringController>().UseEnhancements = false;

			TurnController.SetTurn(0);
		}

		protected override void OnFixedUpdateState()
		{
			var distance = GetLandingDistance();

			// A reservation is requested on every physics step while the plane is inside
			// ReserveDistance; OnExit frees the base however the state ends.
			if (distance < ReserveDistance)
			{
				LandingBase.Reserve(GameObject, TeamAssignment.Team);
			}
		}

		protected override void OnExit()
		{
			GameObject.GetComponent<PlaneSteeringController>().UseEnhancements = true;
			// The engine is shut off only if the plane has come to rest on the ground, below
			// altitude 3 and speed 10; leaving the state during flight leaves the engine
			// untouched.
			if (PlaneController.Altitude < 3 && VehicleController.Speed < 10)
			{
				EngineController.SetEngineOn(false);
			}

			LandingBase.FreeUp(GameObject, TeamAssignment.Team);
		}

		public float GetLandingDistance()
		{
			var distance = Vector3.Distance (LandingBase.LandPosition, GameObject.transform.position);
			var index = SteeringController.WayPointIndex;

			// While steering is still on the first waypoint the distance is reported as 500. With
			// the default ReserveDistance of 130, this means neither reserving nor rebounding
			// happens before the final leg.
			return index == 0 ? 500f : distance;
		}

		protected override void OnRegister ()
		{
			ComponentReference.Init(this);
		}
	}


	//###########################################
	[Serializable]
	public class ReboundState : IntelligenceStateBase
	{
		public ILandingBase LandingBase;
		[ComponentReference] IPlaneController PlaneController;
		[ComponentReference] IPlaneSteeringController SteeringController;

		protected override void OnEnter()
		{
			var landPosition = LandingBase.LandPosition;
			// Rebound heads for the point above the touchdown spot at cruise altitude.
			landPosition.y = PlaneController.CruiseAltitude;
			SteeringController.SetTargetPosition(landPosition);
		}

		protected override void OnRegister ()
		{
			ComponentReference.Init(this);
		}
	}

}
