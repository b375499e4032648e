/*
 * Drives a mobile artillery truck through layered states: enemy detection, target selection and
 * stuck detection, plus a Steering layer and a CannonSteering layer. The Steering layer chooses
 * among following a target, returning to base for resupply, panicking and getting unstuck. The
 * CannonSteering layer alternates between aiming-and-firing and idling. Every transition is
 * guarded by a predicate over ammo, firing, burning or stuck status, read from components bound in
 * StartMachine. TargetFollowState keeps the truck inside a distance band around its target, away
 * from its own respawn point. ReturnForResupplyState drives the truck home, or halts it.
 */
using System;
using UnityEngine;

public class ArtilleryTruckIntelligence : StateMachineIntelligenceBase, IUnitIntelligence
{
	public EnemyDetectionState EnemyDetection;

	public TargetSelectionState TargetSelection;

	public ArtilleryTruckIntelligence.TargetFollowState TargetFollow;

	public StuckDetectionState StuckDetection;

	public ArtilleryTruckIntelligence.ReturnForResupplyState ReturnForResupply;

	public PanicState Panic;

	public UnstuckState Unstuck;

	public CannonIdleState CannonIdle;

	public CannonFollowAndFireState CannonFollowAndFire;

	[ComponentReference]
	private IAmmoController AmmoController;

	[ComponentReference]
	private ICannonFireController CannonFireController;

	[ComponentReference]
	private IFlammable Flammable;

	private bool ShouldResupply()
	{
		// The truck keeps its current state while it is still firing, even once it is out of ammo.
		// For example, HasAmmo false and IsFiring true gives false.
		return !this.AmmoController.HasAmmo && !this.CannonFireController.IsFiring;
	}

	private bool ShouldFollow()
	{
		// This is not the negation of ShouldResupply. With ammo but no target, both predicates are
		// false, so the current state is kept.
		return (this.AmmoController.HasAmmo || this.CannonFireController.IsFiring) && this.TargetSelection.GetCurrentTarget() != null;
	}

	private bool ShouldPanic()
	{
		return this.Flammable.IsBurning;
	}

	private bool ShouldUnstuck()
	{
		return this.StuckDetection.IsStuck;
	}

	protected override void StartMachine(IIntelligenceStateMachine machine)
	{
		// This binds AmmoController, CannonFireController and Flammable, which the transition
		// predicates dereference.
		ComponentReference.Init(this);
		this.EnemyDetection.GameObject = base.gameObject;
		machine.RegisterState(machine.RegisterLayer("EnemyDetection"), this.EnemyDetection, false, 0);
		this.TargetSelection.GameObject = base.gameObject;
		this.TargetSelection.EnemyDetectionState = this.EnemyDetection;
		machine.RegisterState(machine.RegisterLayer("TargetSelection"), this.TargetSelection, false, 0);
		this.StuckDetection.GameObject = base.gameObject;
		machine.RegisterState(machine.RegisterLayer("StuckDetection"), this.StuckDetection, false, 0);
		IntelligenceStateLayer intelligenceStateLayer = machine.RegisterLayer("Steering");
		this.TargetFollow.GameObject = base.gameObject;
		this.TargetFollow.TargetSelection = this.TargetSelection;
		machine.RegisterState(intelligenceStateLayer, this.TargetFollow, false, 0);
		this.ReturnForResupply.GameObject = base.gameObject;
		machine.RegisterState(intelligenceStateLayer, this.ReturnForResupply, false, 0);
		this.Panic.GameObject = base.gameObject;
		machine.RegisterState(intelligenceStateLayer, this.Panic, false, 0);
		this.Unstuck.GameObject = base.gameObject;
		// Unstuck shares this StuckDetection instance, so it sees the same IsStuck value that
		// triggered the transition.
		this.Unstuck.StuckDetection = this.StuckDetection;
		machine.RegisterState(intelligenceStateLayer, this.Unstuck, false, 0);
		machine.RegisterTransition(this.TargetFollow, this.ReturnForResupply, new Func<bool>(this.ShouldResupply));
		machine.RegisterTransition(this.ReturnForResupply, this.TargetFollow, new Func<bool>(this.ShouldFollow));
		machine.RegisterTransition(this.TargetFollow, this.Panic, new Func<bool>(this.ShouldPanic));
		machine.RegisterTransition(this.ReturnForResupply, this.Panic, new Func<bool>(this.ShouldPanic));
		// Leaving Panic needs PanicFinished plus one of the two predicates. A truck with ammo and
		// no target stays in Panic even after the panic has finished.
		machine.RegisterTransition(this.Panic, this.TargetFollow, () => this.Panic.PanicFinished() && this.ShouldFollow());
		machine.RegisterTransition(this.Panic, this.ReturnForResupply, () => this.Panic.PanicFinished() && this.ShouldResupply());
		machine.RegisterTransition(this.TargetFollow, this.Unstuck, new Func<bool>(this.ShouldUnstuck));
		machine.RegisterTransition(this.ReturnForResupply, this.Unstuck, new Func<bool>(this.ShouldUnstuck));
		// Unstuck exits only once stuck detection clears. It then chooses follow or resupply by
		// the same ammo rules.
		machine.RegisterTransition(this.Unstuck, this.TargetFollow, () => this.ShouldFollow() && !this.StuckDetection.IsStuck);
		machine.RegisterTransition(this.Unstuck, this.ReturnForResupply, () => this.ShouldResupply() && !this.StuckDetection.IsStuck);
		IntelligenceStateLayer intelligenceStateLayer2 = machine.RegisterLayer("CannonSteering");
		this.CannonFollowAndFire.GameObject = base.gameObject;
		this.CannonFollowAndFire.TargetSelection = this.TargetSelection;
		machine.RegisterState(intelligenceStateLayer2, this.CannonFollowAndFire, true, 0);
		this.CannonIdle.GameObject = base.gameObject;
		machine.RegisterState(intelligenceStateLayer2, this.CannonIdle, false, 0);
		// The cannon idles under exactly the same condition that sends the truck back to resupply,
		// and resumes under the follow condition.
		machine.RegisterTransition(this.CannonFollowAndFire, this.CannonIdle, new Func<bool>(this.ShouldResupply));
		machine.RegisterTransition(this.CannonIdle, this.CannonFollowAndFire, new Func<bool>(this.ShouldFollow));
	}

	/// <summary>
	/// Steers toward, away from, or holds against the selected target, depending on its distance
	/// from the predicted target position. The truck's respawn position constrains where it may go.
	/// </summary>
	[Serializable]
	public class TargetFollowState : IntelligenceStateBase
	{
		public ITargetSelectionState TargetSelection { get; set; }

		protected override void OnUpdateState()
		{
			GameObject currentTarget = this.TargetSelection.GetCurrentTarget();
			if (currentTarget == null)
			{
				return;
			}
			IAimController aimController = this.AimController;
			ISteeringController steeringController = this.SteeringController;
			// Holds slightly inside striking range. For example, StrikingDistance 100 gives a
			// preferred distance of 100 / 1.03 ≈ 97.09.
			float preferredDistance = aimController.StrikingDistance / this.StrikingDistanceInverseFalloff;
			Vector3 ownPosition = base.GameObject.transform.position;
			Vector3 targetPosition = currentTarget.transform.position;
			IVehicleController targetVehicle = currentTarget.GetComponent<IVehicleController>();
			if (targetVehicle != null)
			{
				// Moving vehicles are led by their velocity scaled by VelocityPredicion, so
				// distances are measured to where the target is expected to be.
				targetPosition += targetVehicle.Velocity * this.VelocityPredicion;
			}
			Vector3 respawnPosition = this.RespawnBase.RespawnPosition;
			float targetDistance = Vector3.Distance(targetPosition, ownPosition);
			// Too close, inside the blind spot scaled by 1.03: back away along the line from the
			// target through the truck to StrikingDistance × 1.03 from the target.
			if (targetDistance < aimController.BlindSpotDistance * this.StrikingDistanceInverseFalloff)
			{
				Vector3 backOffDirection = (ownPosition - targetPosition).normalized;
				Vector3 backOffPoint = targetPosition + backOffDirection * aimController.StrikingDistance * this.FollowInverseFalloff;
				// Pushes the point radially out to 12 units from the respawn position. For
				// example, with respawn at the origin, (6,0,0) becomes (12,0,0).
				if (Vector3.Distance(respawnPosition, backOffPoint) < 12f)
				{
					backOffPoint = respawnPosition + (backOffPoint - respawnPosition).normalized * 12f;
				}
				steeringController.SetTargetPosition(backOffPoint);
			}
			else if ((targetDistance < preferredDistance * this.FollowInverseFalloff && !steeringController.UseTargetPosition) || targetDistance < preferredDistance)
			{
				// Reached through a hysteresis band. The truck holds when it is inside the
				// preferred distance, or inside preferred × 1.03 while steering is not following a
				// target position. With the numbers above, at a distance of 98 a halted truck
				// stays put, while an approaching one keeps moving. Even when in range, the truck
				// first moves out to SafeFireDistance from respawn if it is closer than that.
				if (Vector3.Distance(respawnPosition, ownPosition) < this.SafeFireDistance)
				{
					steeringController.SetTargetPosition(respawnPosition + (ownPosition - respawnPosition).normalized * this.SafeFireDistance);
				}
				else
				{
					this.LastTargetPosition = new Vector3(0f, 0f, 0f);
					steeringController.SetTargetSpeed(0f);
					steeringController.SetConstantTurn(0f);
				}
			}
			else
			{
				// Too far: aim for a point on the target-to-truck line at 95% of the preferred
				// distance, for example 97.09 × 0.95 ≈ 92.2. Arrival then lands well inside the
				// hold band.
				Vector3 approachDirection = (ownPosition - targetPosition).normalized;
				Vector3 approachPoint = targetPosition + approachDirection * preferredDistance * 0.95f;
				if (Vector3.Distance(respawnPosition, approachPoint) < 12f)
				{
					approachPoint = respawnPosition + (approachPoint - respawnPosition).normalized * 12f;
				}
				steeringController.SetTargetPosition(approachPoint);
			}
		}

		protected override void OnRegister()
		{
			ComponentReference.Init(this);
		}

		[ComponentReference]
		private IAimController AimController;

		[ComponentReference]
		private ISteeringController SteeringController;

		[ComponentReference]
		private IRespawnBase RespawnBase;

		public Vector3 LastTargetPosition;

		public float MaxStrikingSpeed = 10f;

		public float VelocityPredicion = 4f;

		/// <summary>
		/// Minimum distance from the respawn position at which the truck will stop to fire.
		/// </summary>
		public float SafeFireDistance = 20f;

		/// <summary>
		/// Ratio dividing striking distance into the preferred distance; it also scales the
		/// blind-spot threshold.
		/// </summary>
		public float StrikingDistanceInverseFalloff = 1.03f;

		/// <summary>
		/// Widens the hold band's upper edge and sets how far the truck backs off, as a multiple of
		/// striking distance.
		/// </summary>
		public float FollowInverseFalloff = 1.03f;
	}

	/// <summary>
	/// Halts while resupply is in progress or when the base is not alive; otherwise steers to the
	/// respawn position.
	/// </summary>
	[Serializable]
	public class ReturnForResupplyState : IntelligenceStateBase
	{
		protected override void OnUpdateState()
		{
			ISteeringController steeringController = this.SteeringController;
			IRespawnBase respawnBase = this.RespawnBase;
			if (this.AmmoController.IsResupplying)
			{
				steeringController.SetTargetSpeed(0f);
				steeringController.SetConstantTurn(0f);
			}
			else if (respawnBase.BaseAlive)
			{
				Vector3 respawnPosition = this.RespawnBase.RespawnPosition;
				steeringController.SetTargetPosition(respawnPosition);
			}
			else
			{
				steeringController.SetTargetSpeed(0f);
				steeringController.SetConstantTurn(0f);
			}
		}

		protected override void OnRegister()
		{
			ComponentReference.Init(this);
		}

		[ComponentReference]
		private ISteeringController SteeringController;

		[ComponentReference]
		private IAmmoController AmmoController;

		[ComponentReference]
		private IRespawnBase RespawnBase;
	}
}
