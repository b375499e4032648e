/*
 * Wires this unit's behaviour states into four state-machine layers: enemy detection, target
 * selection, steering and fire. The states are chained by reference: selection reads detection,
 * following reads selection, and firing reads detection. The steering layer holds TargetFollow and
 * Panic; it moves to Panic while the unit burns and returns once PanicFinished reports true.
 */
using UnityEngine;

public class DieGlockeIntelligence : StateMachineIntelligenceBase, IUnitIntelligence
{
    public EnemyDetectionState EnemyDetection;
    public TargetSelectionState TargetSelection;
    public TargetFollowState TargetFollow;
    public PanicState Panic;
    public ForceFieldFireState ForceFieldFire;

    [ComponentReference]
    private IFlammable Flammable;

    private bool ShouldPanic()
    {
        return Flammable.IsBurning;
    }

    protected override void StartMachine(IIntelligenceStateMachine machine)
    {
        // Flammable must be resolved here before ShouldPanic is evaluated as a transition
        // condition.
        ComponentReference.Init(this);

        EnemyDetection.GameObject = gameObject;
        machine.RegisterState(machine.RegisterLayer("EnemyDetection"), EnemyDetection, false, 0);

        TargetSelection.GameObject = gameObject;
        TargetSelection.EnemyDetectionState = EnemyDetection;
        machine.RegisterState(machine.RegisterLayer("TargetSelection"), TargetSelection, false, 0);

        IntelligenceStateLayer steerLayer = machine.RegisterLayer("Steering");
        TargetFollow.GameObject = gameObject;
        TargetFollow.TargetSelectionState = TargetSelection;
        machine.RegisterState(steerLayer, TargetFollow, true, 0);

        Panic.GameObject = gameObject;
        machine.RegisterState(steerLayer, Panic, false, 0);

        // Transitions are registered after both steering states, because they refer to both of
        // them.
        machine.RegisterTransition(TargetFollow, Panic, ShouldPanic);
        machine.RegisterTransition(Panic, TargetFollow, Panic.PanicFinished);

        ForceFieldFire.GameObject = gameObject;
        ForceFieldFire.EnemyDetectionState = EnemyDetection;
        machine.RegisterState(machine.RegisterLayer("Fire"), ForceFieldFire, false, 0);
    }
}
