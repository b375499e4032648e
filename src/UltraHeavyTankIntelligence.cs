/*
 * Builds the tank's AI as a layered state machine. One detection and selection pair picks a ram
 * target. The other pair picks a follow target and, through the dependant detection, avoids the
 * ram target unless it is the only enemy nearby. The steering layer holds the follow, charge and
 * panic states: the tank charges while a ram target exists and follows otherwise. It panics
 * whenever IsFiredAt is set and leaves panic only after the panic duration has passed. Separate
 * cannon layers aim at and fire on the follow target, independently of steering.
 */
using UnityEngine;

public class UltraHeavyTankIntelligence : StateMachineIntelligenceBase, IUnitIntelligence, IFlammableListener
{
	public EnemyDetectionState RamEnemyDetection;
	public TargetSelectionState RamTargetSelection;
	public DependantEnemyDetectionState FollowEnemyDetection;
	public TargetSelectionState FollowTargetSelection;
	public TargetFollowState TargetFollow;

	public PanicState Panic;
	
	public ChargeAtTargetState ChargeAtTarget;
	
	public CannonFollowState CannonFollow;
	public CannonFireState CannonFire;
	
	/// <summary>
	/// Set on ignition unless the tank is already panicking, cleared when the fire goes out;
	/// ShouldPanic reads it.
	/// </summary>
	public bool IsFiredAt = false;
	
	public UltraHeavyTankIntelligence()
	{
	}
	
	private bool ShouldRam()
	{
		return RamTargetSelection.GetCurrentTarget() != null;
	}
	
	private bool ShouldFollow()
	{
		return RamTargetSelection.GetCurrentTarget() == null;
	}
	
	void IFlammableListener.OnIgnition()
	{
		// Ignition during a panic leaves the flag false, so that panic ends on its normal timer.
		if(!Panic.Active)
			IsFiredAt = true;
	}
	
	void IFlammableListener.OnExtinghished()
	{
		IsFiredAt = false;
	}
	
	private bool ShouldPanic()
	{
		return IsFiredAt;
	}
	
	protected override void StartMachine(IIntelligenceStateMachine machine)
	{
		RamEnemyDetection.GameObject = gameObject;
		machine.RegisterState(machine.RegisterLayer("RamEnemyDetection"), RamEnemyDetection);
		
		RamTargetSelection.GameObject = gameObject;
		RamTargetSelection.EnemyDetectionState = RamEnemyDetection;
		machine.RegisterState(machine.RegisterLayer("RamTargetSelection"), RamTargetSelection);
		
		FollowEnemyDetection.GameObject = gameObject;
		// Links the follow detection to the ram selection, so the two target selections can avoid
		// picking the same enemy.
		FollowEnemyDetection.MasterTargetSelectionState = RamTargetSelection;
		machine.RegisterState(machine.RegisterLayer("FollowEnemyDetection"), FollowEnemyDetection);
		
		FollowTargetSelection.GameObject = gameObject;
		FollowTargetSelection.EnemyDetectionState = FollowEnemyDetection;
		machine.RegisterState(machine.RegisterLayer("FollowTargetSelection"), FollowTargetSelection);

		var steerLayer = machine.RegisterLayer("Steering");
		
		TargetFollow.GameObject = gameObject;
		TargetFollow.TargetSelectionState = FollowTargetSelection;
		
		machine.RegisterState(steerLayer, TargetFollow);
		
		ChargeAtTarget.GameObject = gameObject;
		// ChargeAtTargetState copies this to its child states in OnRegister, so it is assigned
		// before registration.
		ChargeAtTarget.TargetSelectionState = RamTargetSelection;
		
		machine.RegisterState(steerLayer, ChargeAtTarget);
		
		Panic.GameObject = gameObject;
		
		machine.RegisterState(steerLayer, Panic);
		
		// ShouldRam and ShouldFollow are exact opposites, so at any check exactly one of these two
		// transitions applies.
		machine.RegisterTransition(TargetFollow, ChargeAtTarget, ShouldRam);
		machine.RegisterTransition(ChargeAtTarget, TargetFollow, ShouldFollow);
		
		machine.RegisterTransition(TargetFollow, Panic, ShouldPanic);
		machine.RegisterTransition(ChargeAtTarget, Panic, ShouldPanic);
		
		// When panic ends, the tank goes to charging if a ram target exists and to following if
		// none does.
		machine.RegisterTransition(Panic, TargetFollow, () => ShouldFollow() && Panic.PanicFinished());
		machine.RegisterTransition(Panic, ChargeAtTarget, () => ShouldRam() && Panic.PanicFinished());
		
		CannonFollow.GameObject = gameObject;
		CannonFollow.TargetSelectionState = FollowTargetSelection;
		machine.RegisterState(machine.RegisterLayer("CannonSteering"), CannonFollow);
		
		CannonFire.GameObject = gameObject;
		CannonFire.TargetSelectionState = FollowTargetSelection;
		machine.RegisterState(machine.RegisterLayer("CannonFire"), CannonFire);
	}
}
