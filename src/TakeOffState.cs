/*
 * Runs a takeoff from a landing base as four sub-states wired in OnRegister. TurnAround swings the
 * plane on the ground until it faces against the base's landing direction, Halt stops it,
 * GainSpeed accelerates along that heading and GainAltitude climbs toward the respawn point at
 * cruise altitude. Halt, GainSpeed and GainAltitude each fall back to TurnAround when the plane is
 * slow, misaligned by more than 5 degrees and the base is alive. OnEnter passes LandingBaseObject
 * to TurnAround and GainSpeed and OnExit clears it, so outside this state they fall back to the
 * respawn base.
 */
using System;
using UnityEngine;

[Serializable]
public class TakeOffState : IntelligenceStateBase
{
	// fields
	public GainSpeedState GainSpeed;
	public GainAltitudeState GainAltitude;
	public TurnAroundState TurnAround;
	public HaltState Halt;

	public GameObject LandingBaseObject;

	[ComponentReference]IPlaneController PlaneController;
	[ComponentReference]IRespawnBase RespawnBase;
	[ComponentReference]IVehicleController VehicleController;
	[ComponentReference]Rigidbody Rigidbody;

	public bool IsTakingOff()
	{
		// True while speed is under a third of cruise speed or altitude is under 60% of cruise
		// altitude. With a cruise speed of 60 and a cruise altitude of 100, the plane counts as
		// taking off below speed 20 or height 60.
		return VehicleController.Speed < PlaneController.CruiseSpeed * 0.333f || PlaneController.Altitude < PlaneController.CruiseAltitude * 0.6f;
	}

	//##############################

	float StartTime = -1;

	ILandingBase LandingBase
	{
		get
		{
			var landingBaseObject = LandingBaseObject != null ? LandingBaseObject : RespawnBase.BaseUnit;
			return landingBaseObject.GetComponent<ILandingBase>();
		}
	}

	/// <summary>
	/// Signed horizontal angle in degrees from the plane's heading to the reverse of the landing
	/// direction, negative when that direction lies to the left. Facing +z with LandDirection +x,
	/// the target is -x and the angle is -90.
	/// </summary>
	float Angle
	{
		get
		{
			var forward = GameObject.transform.forward;
			forward.y = 0;
			forward.Normalize();

			var target = -LandingBase.LandDirection;
			target.y = 0;
			target.Normalize();

			var angle = Vector3.Angle(forward, target);
			var cross = Vector3.Cross(forward, target);
			if (cross.y < 0)
			{
				angle *= -1;
			}

			return angle;
		}
	}

	bool ShouldHalt()
	{
		// Halting also starts when the base is dead, so a destroyed base does not hold the plane
		// in TurnAround.
		return Mathf.Abs(Angle) < 5 || !LandingBase.BaseAlive;
	}

	bool ShouldGainSpeed()
	{
		// Angular velocity is in radians per second; after conversion, the total spin on all axes
		// is compared with 3 degrees per second.
		return Rigidbody.angularVelocity.magnitude * 180 / Mathf.PI < 3;
	}

	bool ShouldTurnAround()
	{
		// Requires near standstill, so a moving plane keeps its sub-state even when misaligned.
		return VehicleController.Speed < 10 && Mathf.Abs(Angle) > 5 && LandingBase.BaseAlive;
	}

	bool ShouldGainAltitude()
	{
		// Climbing starts at 30% of cruise speed; with a cruise speed of 60 that is 18.
		return VehicleController.Speed > PlaneController.CruiseSpeed*0.30f;
	}

	protected override void OnEnter()
	{
		TurnAround.LandingBaseObject = LandingBaseObject;
		GainSpeed.LandingBaseObject = LandingBaseObject;
	}

	protected override void OnExit()
	{
		TurnAround.LandingBaseObject = null;
		GainSpeed.LandingBaseObject = null;
	}

	protected override void OnRegister ()
	{
		ComponentReference.Init(this);
		StartTime = Time.time;

		TurnAround.GameObject = GameObject;
		Machine.RegisterState(this, TurnAround, true);

		Halt.GameObject = GameObject;
		Machine.RegisterState(this, Halt);

		GainSpeed.GameObject = GameObject;
		Machine.RegisterState(this, GainSpeed);

		GainAltitude.GameObject = GameObject;
		Machine.RegisterState(this, GainAltitude);

		Machine.RegisterTransition (TurnAround, Halt, ShouldHalt);
		Machine.RegisterTransition (Halt, GainSpeed, ShouldGainSpeed);
		Machine.RegisterTransition (GainSpeed, GainAltitude, ShouldGainAltitude);

		Machine.RegisterTransition (Halt, TurnAround, ShouldTurnAround);
		Machine.RegisterTransition (GainSpeed, TurnAround, ShouldTurnAround);
		Machine.RegisterTransition (GainAltitude, TurnAround, ShouldTurnAround);

	}


	//#################################
	[Serializable]
	public class GainSpeedState : IntelligenceStateBase
	{
		public float BoostForce = 50f;
		public float BoostMaxSpeed = 50f;

		[ComponentReference] ITurnController TurnController; // for controlled aiming at planes
		[ComponentReference] IPlaneSteeringController SteeringController;
		[ComponentReference] IPlaneController PlaneController;
		[ComponentReference] IVehicleController VehicleController;
		[ComponentReference] IRespawnBase RespawnBase;
		public GameObject LandingBaseObject;
		[ComponentReference] IEngineController EngineController;
		[ComponentReference] IDeathController DeathController;
		[ComponentReference] IImmobilizable Immobilizable;
		[ComponentReference] IFuelController FuelController;
		[ComponentReference] Rigidbody Rigidbody;

		ILandingBase LandingBase
		{
			get
			{
				var landingBaseObject = LandingBaseObject != null ? LandingBaseObject : RespawnBase.BaseUnit;
				return landingBaseObject.GetComponent<ILandingBase>();
			}
		}


		protected override void OnEnter()
		{
			EngineController.SetEngineOn(true);
			TurnController.SetTurn(0);
			SteeringController.SetTargetAltitude(PlaneController.CruiseAltitude);
			SteeringController.SetTargetSpeed(PlaneController.CruiseSpeed);
			SteeringController.SetConstantTurn(0);
		}


		bool CanApplyForce
		{
			get 
			{
				// Each optional controller blocks the boost only if present, and a null reference
				// counts as alive, mobile or fuelled. With a fuel controller present, && binds
				// first, so fuel is required and refuelling blocks the boost.
				return (DeathController == null || !DeathController.IsDead)
					&& (Immobilizable == null || !Immobilizable.IsImmobilized)
						&& (FuelController == null || FuelController.HasFuel && !FuelController.IsRefueling)
				;
			}
		}

		protected override void OnFixedUpdateState()
		{
			// ForceMode.Acceleration ignores mass, so BoostForce acts as a forward acceleration.
			// It is applied only until speed reaches BoostMaxSpeed, and a zero or negative
			// BoostForce disables it.
			if (CanApplyForce && BoostForce > 0 && VehicleController.Speed < BoostMaxSpeed)
			{
				Rigidbody.AddForce(GameObject.transform.forward * BoostForce, ForceMode.Acceleration);
			}
		}

		protected override void OnRegister()
		{
			ComponentReference.Init(this);
		}
	}


	//#################################
	[Serializable]
	public class GainAltitudeState : IntelligenceStateBase
	{
		[ComponentReference] IRespawnBase RespawnBase;
		[ComponentReference] IPlaneController PlaneController;
		[ComponentReference] IPlaneSteeringController SteeringController;

		protected override void OnEnter()
		{
			// Climbs toward the point above the respawn position at cruise altitude.
			var respawnPosition = RespawnBase.RespawnPosition;
			respawnPosition.y = PlaneController.CruiseAltitude;
			SteeringController.SetTargetPosition(respawnPosition);
		}

		protected override void OnRegister()
		{
			ComponentReference.Init(this);
		}
	}


	//##############################
	[Serializable]
	public class TurnAroundState : IntelligenceStateBase
	{
		public float GroundTurnFalloff = 5.0f;
		public float TurnAroundForce_ = 1f;
		public float ShiftForce = 5f;

		public GameObject LandingBaseObject;

		[ComponentReference] IPlaneSteeringController SteeringController;
		[ComponentReference] IEngineController EngineController;
		[ComponentReference] IRespawnBase RespawnBase;
		[ComponentReference] ITurnController TurnController;
		[ComponentReference] IDeathController DeathController;
		[ComponentReference] IImmobilizable Immobilizable;
		[ComponentReference] IFuelController FuelController;

		ILandingBase LandingBase
		{
			get
			{
				var landingBaseObject = LandingBaseObject != null ? LandingBaseObject : RespawnBase.BaseUnit;
				return landingBaseObject.GetComponent<ILandingBase>();
			}
		}

		protected override void OnEnter()
		{
			SteeringController.SetNoTargetSpeed();
			EngineController.SetThrottle(0);
		}

		bool CanApplyForce
		{
			get 
			{
				// Unlike in GainSpeedState, refuelling does not block these ground forces; a
				// missing controller does not block them either.
				return (DeathController == null || !DeathController.IsDead)
					&& (Immobilizable == null || !Immobilizable.IsImmobilized)
						&& (FuelController == null || FuelController.HasFuel);
			}
		}

		protected override void OnFixedUpdateState()
		{
			// Unlike TakeOffState.Angle, this angle is not flattened, so any pitch of the nose
			// adds to it; the sign comes from the cross product in the same way.
			var angle = Vector3.Angle(GameObject.transform.forward, -LandingBase.LandDirection);
			var cross = Vector3.Cross(GameObject.transform.forward, -LandingBase.LandDirection);
			if (cross.y < 0)
			{
				angle *= -1;
			}
			// The angle maps to a turn input in [-1, 1]: with GroundTurnFalloff 5, an error of 2.5
			// degrees gives 0.5 and anything beyond 5 degrees gives a full turn.
			float turn = Mathf.Clamp(angle / GroundTurnFalloff, -1f, 1f);
			TurnController.SetTurn(turn);

			// Forces are applied only while the base reports this plane as landed on it.
			if (CanApplyForce && LandingBase.IsLanded(GameObject)) {
				var factor = 3f;
				var distance = Vector3.Distance(LandingBase.TakeOffPosition, GameObject.transform.position);
				// The offset is divided by 3 and clamped to length 1, so the pull equals
				// ShiftForce at any distance above 3, which is the only case that uses it.
				var toTakeOffPosition = (LandingBase.TakeOffPosition - GameObject.transform.position)/factor;
				toTakeOffPosition = Vector3.ClampMagnitude(toTakeOffPosition, 1f);
				var rigidbody = GameObject.GetComponent<Rigidbody>();

				rigidbody.AddTorque(TurnAroundForce_ * turn * Vector3.up, ForceMode.Acceleration);
				if (distance > 3f)
				{
					rigidbody.AddForce(toTakeOffPosition * ShiftForce, ForceMode.Acceleration);
					// Velocity is damped each step by a factor of 1 - 0.5·dt while moving in and 1
					// - 3·dt once within 3 units. At dt 0.02 these are 0.99 and 0.94, and Max
					// keeps the factor from going negative on long steps.
					rigidbody.velocity *= Mathf.Max(0f, 1f - Time.fixedDeltaTime*0.5f);
				}
				else
				{
					rigidbody.velocity *= Mathf.Max(0f, 1f - Time.fixedDeltaTime*3.0f);
				}
			}
		}

		protected override void OnRegister()
		{
			ComponentReference.Init(this);
		}
	}


	//#######################
	[Serializable]
	public class HaltState : IntelligenceStateBase
	{
		[ComponentReference] IPlaneSteeringController SteeringController;
		[ComponentReference] Rigidbody Rigidbody;

		protected override void OnEnter()
		{
			SteeringController.SetTargetSpeed(0);
		}

		protected override void OnFixedUpdateState()
		{
			// Applies an opposing yaw velocity change sized at 5% of the current yaw rate each
			// step, bleeding off spin so that ShouldGainSpeed can pass.
			Rigidbody.AddTorque(new Vector3(0, -Rigidbody.angularVelocity.y * 0.05f, 0), ForceMode.VelocityChange);
		}

		protected override void OnRegister()
		{
			ComponentReference.Init(this);
		}
	}
}
