/*
 * Sets up a tank's AI: enemy detection feeds one target selection, which the steering and both
 * cannon layers read. Steering starts at ease and switches to following once a near target exists.
 * Cannon steering and firing run in their own layers, apart from movement.
 */
using UnityEngine;

public class FireTankIntelligence
	: StateMachineIntelligenceBase
	, IUnitIntelligence
{
	public EnemyDetectionState EnemyDetection;
	public TargetSelectionState TargetSelection;
	public TargetFollowState TargetFollow;
	public AtEaseState AtEase;
	public CannonFollowState CannonFollow;
	public CannonFireState CannonFire;
	
	/// <summary>
	/// This is the only steering transition registered here, and it depends only on a near target
	/// existing.
	/// </summary>
	private bool ShouldEngage()
	{
		return TargetSelection.NearTarget != null;
	}
	
	protected override void StartMachine (IIntelligenceStateMachine machine)
	{
		EnemyDetection.GameObject = gameObject;
		machine.RegisterState (machine.RegisterLayer ("EnemyDetection"), EnemyDetection);
		TargetSelection.GameObject = gameObject;
		TargetSelection.EnemyDetectionState = EnemyDetection;
		machine.RegisterState (machine.RegisterLayer ("TargetSelection"), TargetSelection);
		var tankMovementLayer = machine.RegisterLayer ("Steering");
		AtEase.GameObject = gameObject;
		AtEase.TargetSelection = TargetSelection;
		machine.RegisterState (tankMovementLayer, AtEase, true);
		TargetFollow.GameObject = gameObject;
		TargetFollow.TargetSelectionState = TargetSelection;
		machine.RegisterState (tankMovementLayer, TargetFollow);
		machine.RegisterTransition (AtEase, TargetFollow, ShouldEngage);
		CannonFollow.GameObject = gameObject;
		CannonFollow.TargetSelectionState = TargetSelection;
		machine.RegisterState (machine.RegisterLayer ("CannonSteering"), CannonFollow);
		CannonFire.GameObject = gameObject;
		CannonFire.TargetSelectionState = TargetSelection;
		machine.RegisterState (machine.RegisterLayer ("CannonFire"), CannonFire);
	}
}
