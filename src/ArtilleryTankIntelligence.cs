/*
 * Drives a computer-controlled artillery tank with a layered state machine: detection feeds target
 * selection, which feeds the movement, cannon aiming and cannon firing layers. On the Steering
 * layer the tank moves between following, turning in place, backing off and panicking. The choice
 * depends on the distance to the target, whether the cannon is reloaded, and whether the tank is
 * burning.
 */
using UnityEngine;

public class ArtilleryTankIntelligence : StateMachineIntelligenceBase, IUnitIntelligence
{
    public EnemyDetectionState EnemyDetection;
    public TargetSelectionState TargetSelection;
    public TargetFollowState TargetFollow;
    public TurnInPlaceState TurnInPlace;
    public PanicState Panic;
    public CannonFollowState CannonFollow;
    public CannonFireState CannonFire;
    public BackOffState BackOff;

    [ComponentReference]
    private IFireController FireController;
    [ComponentReference]
    private IFlammable Flammable;

    public float MinBackOffDistance = 60f;
    public float MaxBackOffDistance = 120f;

    /// <summary>
    /// With no current target the distance is infinity, so ShouldFollowTarget holds and the
    /// back-off and turn-in-place checks fail.
    /// </summary>
    private float GetTargetDistance()
    {
        var targetPosition = this.TargetSelection.GetCurrentTargetPosition();

        if (!targetPosition.HasValue)
            return float.PositiveInfinity;

        return Vector3.Distance(this.gameObject.transform.position, targetPosition.Value);
    }

    /// <summary>
    /// True while reloading within MaxBackOffDistance; e.g. a target 100 away with the cannon not
    /// ready gives true with the default 120.
    /// </summary>
    private bool ShouldBackOff()
    {
        return this.GetTargetDistance() <= this.MaxBackOffDistance && !this.FireController.IsReady;
    }

    private bool ShouldTurnInPlace()
    {
        return this.GetTargetDistance() <= this.TargetFollow.FollowDistance 
            && this.FireController.IsReady;
    }

    /// <summary>
    /// Follows when beyond MaxBackOffDistance even while reloading (e.g. 150 &gt; 120), or when
    /// reloaded but farther than TargetFollow.FollowDistance.
    /// </summary>
    private bool ShouldFollowTarget()
    {
        float targetDistance = this.GetTargetDistance();
        return  targetDistance > this.MaxBackOffDistance 
            || (targetDistance > this.TargetFollow.FollowDistance && this.FireController.IsReady);
    }

    private bool ShouldPanic()
    {
        return this.Flammable.IsBurning;
    }

    /// <summary>
    /// Each state gets this tank's GameObject before registration. TargetSelection is given
    /// EnemyDetection, and the follow and cannon states are given TargetSelection, so all of them
    /// work from the same chosen target.
    /// </summary>
    protected override void StartMachine(IIntelligenceStateMachine machine)
    {
        //EnemyDetection
        this.EnemyDetection.GameObject = this.gameObject;
        machine.RegisterState(machine.RegisterLayer("EnemyDetection"), this.EnemyDetection);

        //TargetSelection
        this.TargetSelection.GameObject = this.gameObject;
        this.TargetSelection.EnemyDetectionState = this.EnemyDetection;
        machine.RegisterState(machine.RegisterLayer("TargetSelection"), this.TargetSelection);

        //Tank steering
        IntelligenceStateLayer layer = machine.RegisterLayer("Steering");

        //TargetFollow
        this.TargetFollow.GameObject = this.gameObject;
        this.TargetFollow.TargetSelectionState = this.TargetSelection;
        machine.RegisterState(layer, this.TargetFollow, true);

        //TurnInPlace
        this.TurnInPlace.GameObject = this.gameObject;
        machine.RegisterState(layer, this.TurnInPlace);

        //BackOff
        this.BackOff.GameObject = this.gameObject;
        machine.RegisterState(layer, this.BackOff);
        
        //Panic
        this.Panic.GameObject = this.gameObject;
        machine.RegisterState(layer, this.Panic);

        //Transitions
        machine.RegisterTransition(this.TargetFollow, this.TurnInPlace, this.ShouldTurnInPlace);
        machine.RegisterTransition(this.TargetFollow, this.BackOff, this.ShouldBackOff);
        machine.RegisterTransition(this.TurnInPlace, this.BackOff, this.ShouldBackOff);
        machine.RegisterTransition(this.BackOff, this.TargetFollow, this.ShouldFollowTarget);
        machine.RegisterTransition(this.BackOff, this.TurnInPlace, this.ShouldTurnInPlace);
        machine.RegisterTransition(this.TargetFollow, this.Panic, this.ShouldPanic);
        machine.RegisterTransition(this.BackOff, this.Panic, this.ShouldPanic);
        machine.RegisterTransition(this.TurnInPlace, this.Panic, this.ShouldPanic);
        machine.RegisterTransition(this.Panic, this.TargetFollow, 
            () => this.Panic.PanicFinished() && this.ShouldFollowTarget());
        machine.RegisterTransition(this.Panic, this.BackOff, 
            () => this.Panic.PanicFinished() && this.ShouldBackOff());
        machine.RegisterTransition(this.Panic, this.TurnInPlace, 
            () => this.Panic.PanicFinished() && this.ShouldTurnInPlace());


        //CannonFollow
        this.CannonFollow.GameObject = this.gameObject;
        // Cannon aiming and firing each get their own layer, separate from Steering.
        this.CannonFollow.TargetSelectionState = this.TargetSelection;
        machine.RegisterState(machine.RegisterLayer("CannonSteering"), this.CannonFollow);

        //CannonFire
        this.CannonFire.GameObject = this.gameObject;
        this.CannonFire.TargetSelectionState = this.TargetSelection;
        machine.RegisterState(machine.RegisterLayer("CannonFire"), this.CannonFire);
    }
}
