/*
 * Wires a tank's four turret brains and its steering into one state machine. The main turret
 * detects enemies and picks targets on its own. Each side turret is handed the main turret's
 * target selection as its master, passed along the chain front, back, top. Steering has two states
 * on one layer: following the main turret's target, and panicking. It switches to panic while the
 * tank is burning and back to following once the panic state reports that it is finished.
 */
using UnityEngine;
using System;

[Serializable]
public class MainTurretIntelligence : TankTurretIntelligenceBase<EnemyDetectionState, TargetSelectionState>
{
}

[Serializable]
public class SideTurretIntelligence : TankTurretIntelligenceBase<DependantEnemyDetectionState, TargetSelectionState>
{
	/// <summary>
	/// Reads and writes the dependant detection state's master, so this must be set before
	/// StartMachine registers that state.
	/// </summary>
	public TargetSelectionState MasterTargetSelectionState
	{
		get
		{
			return this.EnemyDetection.MasterTargetSelectionState;
		}
		
		set
		{
			this.EnemyDetection.MasterTargetSelectionState = value;
		}
	}
}

public class MultiTurretTankIntelligence : StateMachineIntelligenceBase, IUnitIntelligence
{
	public MainTurretIntelligence MainTurret;
	public SideTurretIntelligence FrontTurret;
	public SideTurretIntelligence BackTurret;
	public SideTurretIntelligence TopTurret;

	/// <summary>
	/// Steering follows the main turret's detection and selection; the side turrets' selections are
	/// not used for steering.
	/// </summary>
	private EnemyDetectionState EnemyDetectionState
	{
		get
		{
			return this.MainTurret.EnemyDetection;
		}
	}
	
	private TargetSelectionState TargetSelectionState
	{
		get
		{
			return this.MainTurret.TargetSelection;
		}
	}

	public TargetFollowState TargetFollow;
	public PanicState Panic;

	[ComponentReference]
	private IFlammable Flammable;

	private bool ShouldPanic()
	{
		return this.Flammable.IsBurning;
	}

	protected override void StartMachine(IIntelligenceStateMachine machine)
	{
		// This must run before the transitions are used, because ShouldPanic reads the Flammable
		// reference that it fills in.
		ComponentReference.Init(this);

		this.MainTurret.StartMachine(machine);

		this.FrontTurret.MasterTargetSelectionState = this.MainTurret.TargetSelection;
		this.FrontTurret.StartMachine(machine);

		// Each copy reads the previous turret's master, so all three side turrets end up with the
		// main turret's selection state.
		this.BackTurret.MasterTargetSelectionState = this.FrontTurret.MasterTargetSelectionState;
		this.BackTurret.StartMachine(machine);

		this.TopTurret.MasterTargetSelectionState = this.BackTurret.MasterTargetSelectionState;
		this.TopTurret.StartMachine(machine);

		IntelligenceStateLayer steeringLayer = machine.RegisterLayer("Steering");

		this.TargetFollow.GameObject = this.gameObject;
		this.TargetFollow.TargetSelectionState = this.TargetSelectionState;
		machine.RegisterState(steeringLayer, this.TargetFollow);
		
		this.Panic.GameObject = this.gameObject;
		machine.RegisterState(steeringLayer, this.Panic);

		// The conditions are passed as delegates, so they are evaluated by the machine each time
		// it checks transitions, not here.
		machine.RegisterTransition(this.TargetFollow, this.Panic, this.ShouldPanic);
		machine.RegisterTransition(this.Panic, this.TargetFollow, this.Panic.PanicFinished);
	}
}
