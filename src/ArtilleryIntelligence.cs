/*
 * Builds the artillery brain as four layers: enemy detection, target selection, cannon steering
 * and cannon fire. Before registering each state, it is given the owning GameObject and the
 * upstream state it reads from. Selection reads from the artillery-specific detection. The
 * steering layer switches between AtEase and CannonFollow. AtEase is the only state registered
 * with the flag set to true. ShouldEngage and ShouldEase are exact complements, so steering flips
 * each time the selected target appears or disappears. CannonFire runs in its own layer regardless
 * of steering.
 */
using System;
using UnityEngine;

public class ArtilleryIntelligence : StateMachineIntelligenceBase, IUnitIntelligence
{
	public ArtilleryEnemyDetectionState EnemyDetection;

	public TargetSelectionState TargetSelection;

	public AtEaseState AtEase;

	public CannonFollowState CannonFollow;

	public CannonFireState CannonFire;

	private bool ShouldEngage()
	{
		return this.TargetSelection.GetCurrentTarget() != null;
	}

	private bool ShouldEase()
	{
		return this.TargetSelection.GetCurrentTarget() == null;
	}

	protected override void StartMachine(IIntelligenceStateMachine machine)
	{
		this.EnemyDetection.GameObject = base.gameObject;
		machine.RegisterState(machine.RegisterLayer("EnemyDetection"), this.EnemyDetection, false, 0);
		this.TargetSelection.GameObject = base.gameObject;
		// Selection reads its candidates from this detection state, so enemy non-artillery units
		// take precedence here as well.
		this.TargetSelection.EnemyDetectionState = this.EnemyDetection;
		machine.RegisterState(machine.RegisterLayer("TargetSelection"), this.TargetSelection, false, 0);
		IntelligenceStateLayer intelligenceStateLayer = machine.RegisterLayer("CannonSteering");
		this.AtEase.GameObject = base.gameObject;
		this.AtEase.TargetSelection = this.TargetSelection;
		machine.RegisterState(intelligenceStateLayer, this.AtEase, true, 0);
		this.CannonFollow.GameObject = base.gameObject;
		this.CannonFollow.TargetSelectionState = this.TargetSelection;
		machine.RegisterState(intelligenceStateLayer, this.CannonFollow, false, 0);
		machine.RegisterTransition(this.AtEase, this.CannonFollow, new Func<bool>(this.ShouldEngage));
		machine.RegisterTransition(this.CannonFollow, this.AtEase, new Func<bool>(this.ShouldEase));
		this.CannonFire.GameObject = base.gameObject;
		this.CannonFire.TargetSelectionState = this.TargetSelection;
		machine.RegisterState(machine.RegisterLayer("CannonFire"), this.CannonFire, false, 0);
	}
}
