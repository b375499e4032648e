/*
 * Drives an anti-air truck through a layered state machine: detection and selection layers keep
 * ally, enemy and stuck data current, one steering layer picks a movement state from them, and two
 * cannon layers aim and fire at the selected enemy whatever steering does. Steering prefers an
 * ally: while AllySelection holds one, the ally's unit class decides between escorting it and
 * patrolling around it, and only without an ally does a near enemy pull the truck into
 * TargetFollow. Burning forces Panic from every other steering state, and getting stuck while
 * escorting hands control to Unstuck.
 */
using UnityEngine;

public class AntiAirTruckIntelligence : StateMachineIntelligenceBase, IUnitIntelligence
{
    public EnemyDetectionState EnemyDetection;
    public TargetSelectionState TargetSelection;
    public AllyDetectionState AllyDetection;
    public AllySelection AllySelection;
    public StuckDetectionState StuckDetection;

    public AtEaseState AtEase;
    public TargetFollowState TargetFollow;
    public EscortState Escort;
    public EscortPatrolState EscortPatrol;
    public PanicState Panic;
    public UnstuckState Unstuck;

    public CannonFollowState CannonFollow;
    public CannonFireState CannonFire;

    [ComponentReference]
    private IFlammable Flammable;

    /// <summary>
    /// True only when no ally is held and the enemy selection has no near target.
    /// </summary>
    private bool ShouldEase()
    {
        GameObject allyTarget = AllySelection.AllyTarget;
        if (allyTarget != null)
        {
            // Is supporting an ally, do not ease
            return false;
        }
        return TargetSelection.NearTarget == null;
    }

    /// <summary>
    /// A held ally always blocks this, so escort duty is not broken off for an enemy; otherwise any
    /// near target qualifies.
    /// </summary>
    private bool ShouldFollowTarget()
    {
        GameObject allyTarget = AllySelection.AllyTarget;
        if (allyTarget != null)
        {
            // Supporting ally, do not follow new enemy
            return false;
        }
        if (TargetSelection.NearTarget != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Escort applies to an ally that moves, or to a stationary ally other than an airport base,
    /// military base or bunker. An ally without IUnitClass matches neither this nor
    /// ShouldEscortPatrol; a stationary military base fails both halves of the condition and is
    /// patrolled instead.
    /// </summary>
    private bool ShouldEscort()
    {
        GameObject allyTarget = AllySelection.AllyTarget;
        if (allyTarget == null)
        {
            return false;
        }
        // Is supporting ally
        var allyUnitClass = allyTarget.GetComponent<IUnitClass>();
        if (allyUnitClass == null)
        {
            return false;
        }
        if (allyUnitClass.MobilityType != MobilityType.Stationary ||
            (allyUnitClass.MobilityType == MobilityType.Stationary
            && allyUnitClass.UnitType != UnitType.AirportBase
            && allyUnitClass.UnitType != UnitType.MilitaryBase
            && allyUnitClass.UnitType != UnitType.MilitaryBunker))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The exact complement of ShouldEscort for allies that have a unit class: only stationary
    /// bases and bunkers are patrolled around.
    /// </summary>
    private bool ShouldEscortPatrol()
    {
        GameObject allyTarget = AllySelection.AllyTarget;
        if (allyTarget == null)
        {
            return false;
        }
        // Is supporting ally
        var allyUnitClass = allyTarget.GetComponent<IUnitClass>();
        if (allyUnitClass == null)
        {
            return false;
        }
        if (allyUnitClass.MobilityType == MobilityType.Stationary &&
            (allyUnitClass.UnitType == UnitType.AirportBase
            || allyUnitClass.UnitType == UnitType.MilitaryBase
            || allyUnitClass.UnitType == UnitType.MilitaryBunker))
        {
            return true;
        }
        return false;
    }

    private bool ShouldPanic()
    {
        return Flammable.IsBurning;
    }

    private bool ShouldUnstuck()
    {
        return StuckDetection.IsStuck;
    }

    /// <summary>
    /// Each state gets this GameObject and its data sources before registration, and every
    /// detection layer is registered ahead of the selection layer that reads it.
    /// </summary>
    protected override void StartMachine(IIntelligenceStateMachine machine)
    {
        // Other layers
        AllyDetection.GameObject = gameObject;
        var allyDetectionLayer = machine.RegisterLayer("AllyDetection");
        machine.RegisterState(allyDetectionLayer, AllyDetection);

        AllySelection.GameObject = gameObject;
        AllySelection.AllyDetection = AllyDetection;
        var allySelectionLayer = machine.RegisterLayer("AllySelection");
        machine.RegisterState(allySelectionLayer, AllySelection);

        EnemyDetection.GameObject = gameObject;
        var enemyDetectionLayer = machine.RegisterLayer("EnemyDetection");
        machine.RegisterState(enemyDetectionLayer, EnemyDetection);

        TargetSelection.GameObject = gameObject;
        TargetSelection.EnemyDetectionState = EnemyDetection;
        var targetSelectionLayer = machine.RegisterLayer("TargetSelection");
        machine.RegisterState(targetSelectionLayer, TargetSelection);

        StuckDetection.GameObject = gameObject;
        var stuckDetectionLayer = machine.RegisterLayer("StuckDetection");
        machine.RegisterState(stuckDetectionLayer, StuckDetection);

        // Steering
        var steeringLayer = machine.RegisterLayer("Steering");
        AtEase.GameObject = gameObject;
        AtEase.TargetSelection = TargetSelection;
        machine.RegisterState(steeringLayer, AtEase, true);
        TargetFollow.GameObject = gameObject;
        TargetFollow.TargetSelectionState = TargetSelection;
        machine.RegisterState(steeringLayer, TargetFollow);
        Escort.GameObject = gameObject;
        // Escort and EscortPatrol read AllySelection as their target source, so they steer
        // relative to the ally while the cannon layers still use the enemy TargetSelection.
        Escort.TargetSelection = AllySelection;
        machine.RegisterState(steeringLayer, Escort);
        EscortPatrol.GameObject = gameObject;
        EscortPatrol.TargetSelection = AllySelection;
        machine.RegisterState(steeringLayer, EscortPatrol);
        Panic.GameObject = gameObject;
        machine.RegisterState(steeringLayer, Panic);
        Unstuck.GameObject = gameObject;
        Unstuck.StuckDetection = StuckDetection;
        machine.RegisterState(steeringLayer, Unstuck);

        // Transitions
        machine.RegisterTransition(AtEase, Escort, ShouldEscort);
        machine.RegisterTransition(AtEase, EscortPatrol, ShouldEscortPatrol);
        machine.RegisterTransition(TargetFollow, EscortPatrol, ShouldEscortPatrol);
        machine.RegisterTransition(Escort, EscortPatrol, ShouldEscortPatrol);
        machine.RegisterTransition(EscortPatrol, Escort, ShouldEscort);
        machine.RegisterTransition(AtEase, TargetFollow, ShouldFollowTarget);
        machine.RegisterTransition(Escort, TargetFollow, ShouldFollowTarget);
        machine.RegisterTransition(EscortPatrol, TargetFollow, ShouldFollowTarget);

        // Panic is left only when PanicFinished passes and one of the three normal conditions
        // holds; with no ally and no near enemy it stays in Panic.
        machine.RegisterTransition(Panic, Escort, () =>
        {
            return ShouldEscort() && Panic.PanicFinished();
        });
        machine.RegisterTransition(Panic, EscortPatrol, () =>
        {
            return ShouldEscortPatrol() && Panic.PanicFinished();
        });
        machine.RegisterTransition(Panic, TargetFollow, () =>
        {
            return ShouldFollowTarget() && Panic.PanicFinished();
        });

        // Unstuck is reachable only from the two escort states and returns to one of them once the
        // stuck flag is cleared, which UnstuckState does itself.
        machine.RegisterTransition(Escort, Unstuck, ShouldUnstuck);
        machine.RegisterTransition(EscortPatrol, Unstuck, ShouldUnstuck);
        machine.RegisterTransition(Unstuck, Escort, () =>
        {
            return ShouldEscort() && !StuckDetection.IsStuck;
        });
        machine.RegisterTransition(Unstuck, EscortPatrol, () =>
        {
            return ShouldEscortPatrol() && !StuckDetection.IsStuck;
        });

        machine.RegisterTransition(AtEase, Panic, ShouldPanic);
        machine.RegisterTransition(TargetFollow, Panic, ShouldPanic);
        machine.RegisterTransition(Escort, Panic, ShouldPanic);
        machine.RegisterTransition(EscortPatrol, Panic, ShouldPanic);
        machine.RegisterTransition(Unstuck, Panic, ShouldPanic);

        // Other
        CannonFollow.GameObject = gameObject;
        CannonFollow.TargetSelectionState = TargetSelection;
        var cannonTurnLayer = machine.RegisterLayer("CannonTurn");
        machine.RegisterState(cannonTurnLayer, CannonFollow);

        CannonFire.GameObject = gameObject;
        CannonFire.TargetSelectionState = TargetSelection;
        var cannonFireLayer = machine.RegisterLayer("CannonFire");
        machine.RegisterState(cannonFireLayer, CannonFire);
    }
}
