/*
 * Wires four behaviour states onto this unit and registers each on its own layer of the state
 * machine. Enemy detection feeds target selection, and both cannon aiming and cannon firing read
 * the selected target. Each state receives the unit's GameObject and its dependency before it is
 * registered.
 */
using UnityEngine;

class AntiAirGunIntelligence : StateMachineIntelligenceBase, IUnitIntelligence
{
    public EnemyDetectionState EnemyDetection;
    public TargetSelectionState TargetSelection;
    public CannonFollowState CannonFollow;
    public CannonFireState CannonFire;

    protected override void StartMachine(IIntelligenceStateMachine machine)
    {
        EnemyDetection.GameObject = gameObject;
        machine.RegisterState(machine.RegisterLayer("EnemyDetection"), EnemyDetection);

        TargetSelection.GameObject = gameObject;
        TargetSelection.EnemyDetectionState = EnemyDetection;
        machine.RegisterState(machine.RegisterLayer("TargetSelection"), TargetSelection);

        CannonFollow.GameObject = gameObject;
        CannonFollow.TargetSelectionState = TargetSelection;
        machine.RegisterState(machine.RegisterLayer("CannonFollow"), CannonFollow);
        CannonFire.GameObject = gameObject;
        CannonFire.TargetSelectionState = TargetSelection;
        machine.RegisterState(machine.RegisterLayer("CannonFire"), CannonFire);
    }
}
