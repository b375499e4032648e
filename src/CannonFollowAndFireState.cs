/*
 * Composite cannon state that, on registration, opens two sublayers under itself in the machine:
 * one runs CannonFollow and the other runs CannonFire. TargetSelection must be set before
 * registration, because it is copied into both child states at that point.
 */
using System;

[Serializable]
public class CannonFollowAndFireState : IntelligenceStateBase
{
	public CannonFollowAndFireState()
	{
	}

	public TargetSelectionState TargetSelection { get; set; }

	protected override void OnRegister()
	{
		this.CannonFollow.GameObject = base.GameObject;
		this.CannonFollow.TargetSelectionState = this.TargetSelection;
		IntelligenceStateLayer layer = base.Machine.RegisterLayer(this, "CannonSteering");
		base.Machine.RegisterState(layer, this.CannonFollow, false, 0);
		this.CannonFire.GameObject = base.GameObject;
		this.CannonFire.TargetSelectionState = this.TargetSelection;
		base.Machine.RegisterState(base.Machine.RegisterLayer(this, "CannonFollow"), this.CannonFire, false, 0);
	}

	public CannonFireState CannonFire;

	public CannonFollowState CannonFollow;
}
