/*
 * Switches a vehicle between following a target and charging straight at it. On registration it
 * hands its GameObject and target selection to two child states and registers them under itself.
 * It then links them by distance: follow turns into charge below ChargeDistance, and charge turns
 * back into follow only above 1.2 times that distance. The gap between the two thresholds stops
 * the state from flipping back and forth near one boundary. While charging, obstacle avoidance is
 * switched off and later restored, and each physics step steers flat toward the target at the
 * vehicle's maximum speed.
 */
using System;
using UnityEngine;
using DG.Tweening;

[Serializable]
public class ChargeAtTargetState : IntelligenceStateBase
{
	public TargetFollowState TargetFollow;
	public DoChargeState DoCharge;
	/// <summary>
	/// With the default of 30, charging starts under 30 units and stops beyond 36.
	/// </summary>
	public float ChargeDistance = 30.0f;
	
	public ChargeAtTargetState()
	{
	}	
	private float GetTargetDistance()
	{
		var targetPosition = TargetSelectionState.GetCurrentTargetPosition();
		// With no target the distance is infinite, so ShouldCharge is false and ShouldFollow is
		// true.
		if(targetPosition == null)
			return float.PositiveInfinity;
		
		var position = GameObject.transform.position;		
		return Vector3.Distance(targetPosition.Value, position);
	}
	
	private bool ShouldCharge()
	{
		float distance = GetTargetDistance();	
		return distance < ChargeDistance;
	}
	
	private bool ShouldFollow()
	{
		float distance = GetTargetDistance();	
		return distance > ChargeDistance * 1.2f;
	}
	
	/// <summary>
	/// OnRegister copies this to both child states, so it has to be assigned before registration.
	/// </summary>
	public ITargetSelectionState TargetSelectionState { get; set; }
 	
 	protected override void OnRegister()
	{	
		TargetFollow.GameObject = GameObject;
		TargetFollow.TargetSelectionState = TargetSelectionState;
		Machine.RegisterState(this, TargetFollow);
		
		DoCharge.GameObject = GameObject;
		DoCharge.TargetSelectionState = TargetSelectionState;
		Machine.RegisterState(this, DoCharge);

		Machine.RegisterTransition(TargetFollow, DoCharge, ShouldCharge);
		Machine.RegisterTransition(DoCharge, TargetFollow, ShouldFollow);
	}

	[Serializable]
	public class DoChargeState : IntelligenceStateBase
	{				
		[ComponentReference]
		private CollisionAvoidanceEnhancement CollisionAvoidanceEnhancement;
		[ComponentReference]
		private IVehicleController VehicleController;
		[ComponentReference]
		private ISteeringController SteeringController;
		[ComponentReference]
		private Rigidbody Rigidbody;
		[ComponentReference]
		private IDeathController DeathController;
		[ComponentReference]
		private IImmobilizable Immobilizable;
		
		/// <summary>
		/// Holds the avoidance setting seen on entry, so OnExit can put it back.
		/// </summary>
		private bool OriginalAvoidObstacle = true;
		
		public DoChargeState()
		{
		}

		private void SetAvoidObstacles(bool avoid)
		{
			if(CollisionAvoidanceEnhancement != null)
				CollisionAvoidanceEnhancement.enabled = avoid;
		}
		
		private bool GetAvoidObstacles()
		{
			// A missing avoidance component reads as false, and restoring false on exit then does
			// nothing.
			return CollisionAvoidanceEnhancement != null ? CollisionAvoidanceEnhancement.enabled : false;
		}

		protected override void OnEnter()
		{
			OriginalAvoidObstacle = GetAvoidObstacles();
			SetAvoidObstacles(false);
		}

		protected override void OnExit()
		{
			SetAvoidObstacles(OriginalAvoidObstacle);
		}
		
		public ITargetSelectionState TargetSelectionState { get; set; }

		private bool CanApplyForce
		{
			get
			{
				return (!DeathController.IsDead && !Immobilizable.IsImmobilized);
			}
		}
		
		protected override void OnFixedUpdateState()
		{
			var targetPosition = TargetSelectionState.GetCurrentTargetPosition();
			if(targetPosition == null)
				return;
			
			var vehicle = VehicleController;
			var steering = SteeringController;
			
			var dir = targetPosition.Value - GameObject.transform.position;
			// Zeroing the height keeps the steering direction horizontal; if the target sits
			// straight above or below, Normalize leaves a zero vector.
			dir.y = 0.0f;
			dir.Normalize();
			
			steering.SetTargetDirection(dir);
			steering.SetTargetSpeed(vehicle.MaxSpeed);
		}

		protected override void OnRegister()
		{
			ComponentReference.Init(this);
		}
	}
}
