/*
 * Sets up the tank's AI as a layered state machine. Detection and target selection layers feed a
 * steering layer that moves between at-ease, adaptive engagement, panic and, when enabled,
 * take-over, while separate layers aim and fire the cannon. Each state receives this GameObject
 * and the shared detection or selection state it reads before it is registered. Transition
 * predicates read the current and near targets from TargetSelection, the target's unit class, and
 * the IsFiredAt flag kept by the flammable callbacks.
 */
using System;

using UnityEngine;

public class TankIntelligence : StateMachineIntelligenceBase, IUnitIntelligence, IFlammableListener
{
    public EnemyDetectionState EnemyDetection;
    public TargetSelectionState TargetSelection;
    public AtEaseState AtEase;
    public AdaptiveStrategyState AdaptiveStrategy;
    public PanicState Panic;
    public GroundTakeOverState TakeOver;
    public CannonFollowState CannonFollow;
    public CannonFireState CannonFire;
    public bool IsFiredAt;

    public bool TakeOverEnabled = false;
    public UnitSet TakeOverUnitSet;
    private FastUnitSet FastTakeOverUnitSet;

    #region IFlammableListener implementation

    /* Flag if we're being fired at */
    void IFlammableListener.OnIgnition()
    {
        // ShouldPanic reads this flag, so panic pressure lasts from ignition until extinguishing.
        IsFiredAt = true;
    }

    /* Flag not being fired at */
    void IFlammableListener.OnExtinghished()
    {
        IsFiredAt = false;
    }
    #endregion

    private bool ShouldEase()
    {
        return TargetSelection.GetCurrentTarget() == null;
    }

    private bool ShouldEngage()
    {
        // Uses NearTarget, while ShouldEase and ShouldTakeOver use GetCurrentTarget.
        var target = TargetSelection.NearTarget;
        if (target == null)
            return false;

        if (!TakeOverEnabled) // Feature not enabled
            return true;

        // Try to detect target unit type
        var unitClass = target.GetComponent<IUnitClass>();
        if (unitClass == null) // Unknown
            return true;

        // Is this part of the *easily* destroyable unit set?
        if (FastTakeOverUnitSet.Contains(unitClass.UnitType, unitClass.MobilityType))
            return false; // No engage: target is easy (needs to be taken over)
        else
            return true; // Normal engage
    }

    /// <summary>
    /// With take-over enabled and the same target, this is the complement of ShouldEngage for a
    /// target with a unit class: a type in the set means take over, any other means engage. A
    /// target with no unit class always means engage.
    /// </summary>
    private bool ShouldTakeOver()
    {
        var target = TargetSelection.GetCurrentTarget();
        if (target == null)
            return false;

        if (!TakeOverEnabled) // Not enabled
            return false;

        // Try to detect target unit type
        var unitClass = target.GetComponent<IUnitClass>();
        if (unitClass == null) // Unknown
            return false;

        // Is this part of the *easily* destroyable unit set?
        return FastTakeOverUnitSet.Contains(unitClass.UnitType, unitClass.MobilityType);
    }

    private bool ShouldPanic()
    {
        return IsFiredAt;
    }

    protected override void StartMachine(IIntelligenceStateMachine machine)
    {
        ComponentReference.Init(this);

        // Built here from TakeOverUnitSet before any transition can call Contains. It is built
        // even when TakeOverEnabled is false.
        FastTakeOverUnitSet = new FastUnitSet(TakeOverUnitSet);

        EnemyDetection.GameObject = this.gameObject;
        machine.RegisterState(
            machine.RegisterLayer("EnemyDetection"),
            EnemyDetection);

        TargetSelection.GameObject = this.gameObject;
        TargetSelection.EnemyDetectionState = EnemyDetection;
        machine.RegisterState(
            machine.RegisterLayer("TargetSelection"),
            TargetSelection);

        var steeringLayer = machine.RegisterLayer("Steering");

        AtEase.GameObject = this.gameObject;
        AtEase.TargetSelection = TargetSelection;
        machine.RegisterState(
            steeringLayer,
            AtEase,
            true);

        AdaptiveStrategy.GameObject = this.gameObject;
        AdaptiveStrategy.EnemyDetection = EnemyDetection;
        AdaptiveStrategy.TargetSelection = TargetSelection;
        machine.RegisterState(
            steeringLayer,
            AdaptiveStrategy);

        Panic.GameObject = this.gameObject;
        machine.RegisterState(
            steeringLayer,
            Panic);

        // The take-over state and its transitions are registered only when enabled, and they come
        // ahead of the shared AtEase and AdaptiveStrategy transitions below.
        if (TakeOverEnabled)
        {
            TakeOver.GameObject = this.gameObject;
            TakeOver.TargetSelection = TargetSelection;
            machine.RegisterState(
                steeringLayer,
                TakeOver);

            machine.RegisterTransition(AtEase, TakeOver, ShouldTakeOver);
            machine.RegisterTransition(TakeOver, Panic, ShouldPanic);

            // The order of check is important: take over before enease
            machine.RegisterTransition(TakeOver, AdaptiveStrategy, () => ShouldEngage() && !TakeOver.IsTakingOver());

            machine.RegisterTransition(AdaptiveStrategy, TakeOver, ShouldTakeOver);
            // Panic leaves only after PanicFinished: to TakeOver for an easy target, otherwise to
            // AdaptiveStrategy. TakeOver has no direct transition back to AtEase.
            machine.RegisterTransition(Panic, TakeOver, () => ShouldTakeOver() && Panic.PanicFinished());
        }

        // AtEase leaves for AdaptiveStrategy only for a near target outside the take-over set.
        // ShouldEngage returns false for targets in that set, which leaves them to the take-over
        // transition.
        machine.RegisterTransition(AtEase, AdaptiveStrategy, ShouldEngage);
        machine.RegisterTransition(AdaptiveStrategy, Panic, ShouldPanic);
        machine.RegisterTransition(Panic, AdaptiveStrategy, () => ShouldEngage() && Panic.PanicFinished());
        machine.RegisterTransition(AdaptiveStrategy, AtEase, ShouldEase);

        var cannonSteeringLayer = machine.RegisterLayer("CannonSteering");

        // Cannon aiming and firing are registered in layers separate from steering, and each reads
        // the shared TargetSelection.
        CannonFollow.GameObject = this.gameObject;
        CannonFollow.TargetSelectionState = TargetSelection;
        machine.RegisterState(
            cannonSteeringLayer, CannonFollow);

        var cannonFireLayer = machine.RegisterLayer("CannonFire");

        CannonFire.GameObject = this.gameObject;
        CannonFire.TargetSelectionState = TargetSelection;
        machine.RegisterState(
            cannonFireLayer, CannonFire);
    }
}
