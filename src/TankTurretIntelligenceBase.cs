/*
 * Registers one turret's four states on separate layers, in the order: enemy detection, target
 * selection, cannon follow, cannon fire. Each state is given the turret's GameObject. Target
 * selection reads the detection state, and cannon follow and cannon fire both read the selection
 * state. GameObject and all four state fields must be set before StartMachine is called. Each call
 * registers the same four layer names, once for every turret.
 */
using UnityEngine;


public abstract class TankTurretIntelligenceBase<ED, TS> where ED : EnemyDetectionState where TS : TargetSelectionState 
{
	public GameObject GameObject;

	public ED EnemyDetection;
	public TS TargetSelection;
	public CannonFollowState CannonFollow;
	public CannonFireState CannonFire;
	
	public void StartMachine(IIntelligenceStateMachine machine)
	{
		this.EnemyDetection.GameObject = this.GameObject;
		machine.RegisterState(machine.RegisterLayer("EnemyDetection"), this.EnemyDetection);

		this.TargetSelection.GameObject = this.GameObject;
		// Links the two states; a subclass's detection state is stored under its
		// EnemyDetectionState base type.
		this.TargetSelection.EnemyDetectionState = this.EnemyDetection;
		machine.RegisterState(machine.RegisterLayer("TargetSelection"), this.TargetSelection);

		this.CannonFollow.GameObject = this.GameObject;
		this.CannonFollow.TargetSelectionState = this.TargetSelection;
		machine.RegisterState(machine.RegisterLayer("CannonFollow"), this.CannonFollow);

		this.CannonFire.GameObject = this.GameObject;
		this.CannonFire.TargetSelectionState = this.TargetSelection;
		machine.RegisterState(machine.RegisterLayer("CannonFire"), this.CannonFire);
	}
}
