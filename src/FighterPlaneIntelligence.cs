/*
 * Runs a fighter plane's AI as layered state machines. Enemy detection feeds two target pickers,
 * one for where to fly and one for where to aim, and the cannon layers turn and fire using the
 * aiming picker. A steering layer moves between take-off, dog fight, ground dive, base takeover
 * and landing, and its transitions test health, fuel, speed, altitude and the kind of target. Each
 * state gets this GameObject and its inputs before it is registered. OnFire and OnCeaseFire are
 * passed on to the aiming picker, which tracks the fired bullets.
 */
using UnityEngine;

public class FighterPlaneIntelligence
	: StateMachineIntelligenceBase
	, IFireListener
	, IUnitIntelligence
{
	public EnemyDetectionState EnemyDetection;
	public PlaneFireTargetSelectionState FireTargetSelection;
	public PlaneFollowTargetSelectionState FollowTargetSelection;
	public TakeOffState TakeOff;
	public FighterPlaneLandingState Landing;
	public TakeOverState TakeOver;
	public FighterDogFight DogFight;
	public FighterDive Dive;
	public CannonFollowState CannonFollow;
	public CannonFireState CannonFire;
	
	[ComponentReference]
	private IDamageController DamageController;
	
	[ComponentReference]
	private IFuelController FuelController;
	
	[ComponentReference]
	private IRespawnBase RespawnBase;
	
	[ComponentReference]
	private IRepairable Repairable;
	
	[ComponentReference]
	private IVehicleController VehicleController;
	
	[ComponentReference]
	private IPlaneController PlaneController;
	
	[ComponentReference]
	private ITeamAssignment TeamAssignment;
	
	/// <summary>
	/// Fraction of combined armour and hit points lost before landing: 0.6 means the plane lands
	/// once the remaining share falls below 0.4.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs("LandDamagePercentage")]
	public float LandDamageLevel = 0.6f;
	
	/// <summary>
	/// The plane lands when fuel is at or below this level.
	/// </summary>
	public float LandFuelLevel = 0.3f;
	
	/// <summary>
	/// Damage counts only while the plane is not repaired, while fuel always counts. Neither leads
	/// to landing if the respawn base is gone.
	/// </summary>
	private bool ShouldLand()
	{
		float damage = (DamageController.ArmourLeft + DamageController.HitPointsLeft)
			/ (DamageController.Armour + DamageController.HitPoints);
		return ((damage < 1 - LandDamageLevel && !Repairable.IsRepaired)
		     || FuelController.FuelLevel <= LandFuelLevel) && RespawnBase.BaseAlive;
	}
	
	/// <summary>
	/// Aborts landing when the base dies while the plane is still more than 10 above ground. Below
	/// that height this check stays false.
	/// </summary>
	private bool ShouldCancelLanding()
	{
		return (!RespawnBase.BaseAlive && PlaneController.Altitude > 10);
	}
	
	/// <summary>
	/// With no takeover target there is nothing to cancel. The plane falls back to dog fighting
	/// only when the target has died and the plane is above 10.
	/// </summary>
	private bool ShouldCancelTakeOver()
	{
		if (TakeOver.TakeOverTarget == null) {
			return false;
		}
		var targetDeath = TakeOver.TakeOverTarget.GetComponent<IDeathController> ();
		return (targetDeath.IsDead && PlaneController.Altitude > 10);
	}
	
	/// <summary>
	/// Shared gate for every combat state: faster than a third of cruise speed and above 60% of
	/// cruise altitude, so a plane still climbing out does not engage.
	/// </summary>
	private bool ShouldFight()
	{
		return VehicleController.Speed > PlaneController.CruiseSpeed * 0.333f
			&& PlaneController.Altitude > PlaneController.CruiseAltitude * 0.6f;
	}
	
	/// <summary>
	/// The plane counts as parked below altitude 2 and under speed 3. A takeover in progress in
	/// either TakeOver or Landing keeps it on the ground.
	/// </summary>
	private bool ShouldTakeOff()
	{
		return PlaneController.Altitude < 2 && VehicleController.Speed < 3
			&& (!TakeOver.Active || !TakeOver.IsTakingOver())
			&& (!Landing.Active || !Landing.IsTakingOver());
	}
	
	/// <summary>
	/// Air targets lead to DogFight and all others to Dive, so a target without IUnitClass triggers
	/// neither state.
	/// </summary>
	private bool ShouldDogFight()
	{
		GameObject target = FollowTargetSelection.GetCurrentTarget();
		if (target == null) {
			return false;
		}
		var targetClass = target.GetComponent<IUnitClass>();
		return ShouldFight()
			&& !TakeOver.CanTakeOver()
			&& !TakeOver.IsTakingOver()
			&& (targetClass != null && targetClass.MobilityType == MobilityType.Air);
	}
	
	private bool ShouldDive()
	{
		GameObject target = FollowTargetSelection.GetCurrentTarget();
		if (target == null) {
			return false;
		}
		var targetClass = target.GetComponent<IUnitClass>();
		return ShouldFight()
			&& !TakeOver.CanTakeOver()
			&& !TakeOver.IsTakingOver()
			&& (targetClass != null && targetClass.MobilityType != MobilityType.Air);
	}
	
	/// <summary>
	/// ShouldDogFight and ShouldDive are false whenever CanTakeOver is true, so a possible takeover
	/// always wins over fighting.
	/// </summary>
	private bool ShouldTakeOver()
	{
		return ShouldFight() && TakeOver.CanTakeOver();
	}
	
	/// <summary>
	/// The target pickers are registered before the layers that read them. FireTargetSelection is
	/// linked to FollowTargetSelection, and both use EnemyDetection as their source.
	/// </summary>
	protected override void StartMachine (IIntelligenceStateMachine machine)
	{
		EnemyDetection.GameObject = gameObject;
		machine.RegisterState (machine.RegisterLayer ("EnemyDetection"), EnemyDetection);
		FollowTargetSelection.GameObject = gameObject;
		FollowTargetSelection.EnemyDetectionState = EnemyDetection;
		machine.RegisterState (
			machine.RegisterLayer ("FollowTargetSelection"), FollowTargetSelection);
		FireTargetSelection.GameObject = gameObject;
		FireTargetSelection.EnemyDetectionState = EnemyDetection;
		FireTargetSelection.AddInheritNear (FollowTargetSelection);
		FireTargetSelection.AddInheritFar (FollowTargetSelection);
		machine.RegisterState (
			machine.RegisterLayer ("FireTargetSelection"), FireTargetSelection);
		CannonFire.GameObject = gameObject;
		CannonFire.TargetSelectionState = FireTargetSelection;
		machine.RegisterState (machine.RegisterLayer ("CannonFire"), CannonFire);
		CannonFollow.GameObject = gameObject;
		CannonFollow.TargetSelectionState = FireTargetSelection;
		machine.RegisterState (machine.RegisterLayer ("CannonTurn"), CannonFollow);

		// All movement states share one layer, and TakeOff is the one registered with true.
		var movementLayer = machine.RegisterLayer ("Steering");
		TakeOff.GameObject = gameObject;
		machine.RegisterState (movementLayer, TakeOff, true);
		Landing.GameObject = gameObject;
		machine.RegisterState (movementLayer, Landing);
		DogFight.GameObject = gameObject;
		DogFight.TargetSelectionState = FollowTargetSelection;
		machine.RegisterState (movementLayer, DogFight);
		Dive.GameObject = gameObject;
		Dive.TargetSelectionState = FollowTargetSelection;
		machine.RegisterState (movementLayer, Dive);
		TakeOver.GameObject = gameObject;
		TakeOver.TargetSelectionState = FollowTargetSelection;
		TakeOver.EnemyDetectionState = EnemyDetection;
		machine.RegisterState (movementLayer, TakeOver);

		// From TakeOff the plane can only enter combat states. Landing is reached only from
		// DogFight, Dive or TakeOver, and TakeOff is reached again only from Landing once the
		// plane is parked.
		machine.RegisterTransition (TakeOff, DogFight, ShouldDogFight);
		machine.RegisterTransition (TakeOff, Dive, ShouldDive);
		machine.RegisterTransition (TakeOff, TakeOver, ShouldTakeOver);
		machine.RegisterTransition (DogFight, TakeOver, ShouldTakeOver);
		machine.RegisterTransition (DogFight, Dive, ShouldDive);
		machine.RegisterTransition (DogFight, Landing, ShouldLand);
		machine.RegisterTransition (Dive, TakeOver, ShouldTakeOver);
		machine.RegisterTransition (Dive, DogFight, ShouldDogFight);
		machine.RegisterTransition (Dive, Landing, ShouldLand);
		machine.RegisterTransition (TakeOver, DogFight, ShouldDogFight);
		machine.RegisterTransition (TakeOver, Dive, ShouldDive);
		machine.RegisterTransition (TakeOver, Landing, ShouldLand);
		// A second TakeOver-to-DogFight edge with its own condition, used when the takeover target
		// dies.
		machine.RegisterTransition (TakeOver, DogFight, ShouldCancelTakeOver);
		machine.RegisterTransition (Landing, TakeOff, ShouldTakeOff);
		machine.RegisterTransition (Landing, DogFight, ShouldCancelLanding);
	}
	
	/// <summary>
	/// Forwards each fired bullet so the aiming picker can measure misses and correct its aim.
	/// </summary>
	public void OnFire (GameObject bullet)
	{
		((IFireListener)FireTargetSelection).OnFire (bullet);
	}
	
	public void OnCeaseFire ()
	{
		((IFireListener)FireTargetSelection).OnCeaseFire ();
	}
}
