/*
 * Wires the AI of a tracked mine into a state machine with four layers: enemy detection, target
 * selection, steering and explosion. Steering switches between charging at the selected target and
 * returning to base depending on whether a target exists, and the explosion state watches the same
 * target selection.
 */
using Pathfinding;
using UnityEngine;

public class TrackedMineIntelligence : StateMachineIntelligenceBase, IUnitIntelligence
{
    public EnemyDetectionState EnemyDetection;
    public TargetSelectionState TargetSelection;
    public ChargeAtTargetState ChargeAtTarget;
    public ReturnToBaseState ReturnToBase;
    public ExplodeNearTargetState ExplodeNearTarget;
    
    /// <summary>
    /// ShouldReturn and ShouldEngage are exact opposites, so exactly one steering transition is
    /// open at any time.
    /// </summary>
    bool ShouldReturn()
    {
        return TargetSelection.GetCurrentTarget() == null;
    }
    
    bool ShouldEngage()
    {
        return TargetSelection.GetCurrentTarget() != null;
    }
    
    /// <summary>
    /// Each state receives this game object before registration, and states that read others are
    /// linked first: selection reads detection, while charging and exploding read selection.
    /// </summary>
    protected override void StartMachine(IIntelligenceStateMachine machine)
    {
        ComponentReference.Init(this);
        
        EnemyDetection.GameObject = this.gameObject;
        machine.RegisterState(machine.RegisterLayer("EnemyDetection"), EnemyDetection);
        
        TargetSelection.GameObject = this.gameObject;
        TargetSelection.EnemyDetectionState = EnemyDetection;
        machine.RegisterState(machine.RegisterLayer("TargetSelection"), TargetSelection);

        IntelligenceStateLayer layer = machine.RegisterLayer("Steering");

        ChargeAtTarget.GameObject = this.gameObject;
        ChargeAtTarget.TargetSelectionState = TargetSelection;
        machine.RegisterState(layer, ChargeAtTarget);

        ReturnToBase.GameObject = this.gameObject;
        machine.RegisterState(layer, ReturnToBase);

        machine.RegisterTransition(ChargeAtTarget, ReturnToBase, ShouldReturn);
        machine.RegisterTransition(ReturnToBase, ChargeAtTarget, ShouldEngage);

        ExplodeNearTarget.GameObject = this.gameObject;
        ExplodeNearTarget.TargetSelection = TargetSelection;
        machine.RegisterState(machine.RegisterLayer("Explode"), ExplodeNearTarget);
    }
}
