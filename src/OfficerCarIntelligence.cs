/*
 * Officer car brain built on the state-machine base. StartMachine registers enemy and ally
 * detection states on their own layers and a steering layer holding GroupFollow and Panic.
 * GroupFollow reads the results of both detection states. The machine moves to Panic while the car
 * burns and returns once Panic reports it has finished. Update also draws the current steering
 * target as a red debug point.
 */
using UnityEngine;

[RequireComponent(typeof(ITeamAssignment))]
[RequireComponent(typeof(IFormationControl))]
[RequireComponent(typeof(ISteeringController))]
[RequireComponent(typeof(TargetFinder))]
[RequireComponent(typeof(ISlotFinder))]
[RequireComponent(typeof(FormationController))]
public class OfficerCarIntelligence : StateMachineIntelligenceBase, IUnitIntelligence
{
    public EnemyDetectionState EnemyDetection;
    public AllyDetectionState AllyDetection;
    public GroupFollowState GroupFollow;
    public PanicState Panic;

    [ComponentReference]
    IFlammable Flammable;

    [ComponentReference]
    ISteeringController SteeringController;

    bool ShouldPanic()
    {
        return Flammable.IsBurning;
    }

    protected override void Update()
    {
        base.Update();

        if (SteeringController.UseTargetPosition)
        {
            var pos = SteeringController.TargetPosition;

            DebugExtension.DebugPoint(pos, Color.red, 10f);
        }
    }

    protected override void StartMachine(IIntelligenceStateMachine machine)
    {
        // References are filled here, before the ShouldPanic transition that reads Flammable is
        // registered.
        ComponentReference.Init(this);

        EnemyDetection.GameObject = gameObject;
        machine.RegisterState(machine.RegisterLayer("EnemyDetection"), EnemyDetection, false, 0);

        AllyDetection.GameObject = gameObject;
        machine.RegisterState(machine.RegisterLayer("AllyDetection"), AllyDetection, false, 0);

        var steering = machine.RegisterLayer("Steering");

        GroupFollow.GameObject = gameObject;
        GroupFollow.EnemyDetectionState = EnemyDetection;
        GroupFollow.AllyDetectionState = AllyDetection;
        machine.RegisterState(steering, GroupFollow, true, 0);

        Panic.GameObject = gameObject;
        machine.RegisterState(steering, Panic, false, 0);

        // ShouldPanic is re-evaluated by the machine, so a car that is still burning can re-enter
        // Panic right after leaving it.
        machine.RegisterTransition(GroupFollow, Panic, ShouldPanic);
        machine.RegisterTransition(Panic, GroupFollow, Panic.PanicFinished);
    }
}
