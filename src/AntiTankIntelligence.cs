/*
 * Runs a unit whose state machine registers no movement states: enemy detection feeds target
 * selection, the cannon steering layer switches between AtEase and CannonFollow on whether a
 * target is selected, and CannonFire sits on its own layer reading the same selection.
 */
using UnityEngine;

public class AntiTankIntelligence : StateMachineIntelligenceBase, IUnitIntelligence
{
    public EnemyDetectionState EnemyDetection;
    public TargetSelectionState TargetSelection;

    public CannonFollowState CannonFollow;
    public CannonFireState CannonFire;
    public AtEaseState AtEase;

    /// <summary>
    /// ShouldEngage and ShouldEase are exact complements, so the cannon steering layer leaves
    /// whichever state it is in as soon as target presence changes.
    /// </summary>
    private bool ShouldEngage()
    {
        return TargetSelection.GetCurrentTarget() != null;
    }

    private bool ShouldEase()
    {
        return TargetSelection.GetCurrentTarget() == null;
    }

    protected override void StartMachine(IIntelligenceStateMachine machine)
    {
        // Other layers
        EnemyDetection.GameObject = gameObject;
        var enemyDetectionLayer = machine.RegisterLayer("EnemyDetection");
        machine.RegisterState(enemyDetectionLayer, EnemyDetection);

        TargetSelection.GameObject = gameObject;
        TargetSelection.EnemyDetectionState = EnemyDetection;
        var targetSelectionLayer = machine.RegisterLayer("TargetSelection");
        machine.RegisterState(targetSelectionLayer, TargetSelection);

        // Steering
        var steeringLayer = machine.RegisterLayer("CannonSteering");
        AtEase.GameObject = gameObject;
        AtEase.TargetSelection = TargetSelection;
        machine.RegisterState(steeringLayer, AtEase, true);
        CannonFollow.GameObject = gameObject;
        CannonFollow.TargetSelectionState = TargetSelection;
        machine.RegisterState(steeringLayer, CannonFollow);
        machine.RegisterTransition(AtEase, CannonFollow, ShouldEngage);
        machine.RegisterTransition(CannonFollow, AtEase, ShouldEase);

        // Other
        CannonFire.GameObject = gameObject;
        CannonFire.TargetSelectionState = TargetSelection;
        var cannonFireLayer = machine.RegisterLayer("CannonFire");
        machine.RegisterState(cannonFireLayer, CannonFire);
    }
}
