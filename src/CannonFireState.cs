/*
 * Decides every fixed update whether the cannon fires. It sets continuous fire only when a target
 * exists, has a position, is allowed by the unit set and is visible to the aim controller;
 * otherwise it holds fire.
 */
using System;
using UnityEngine;


[Serializable]
public class CannonFireState : IntelligenceStateBase
{
    public ITargetSelectionState TargetSelectionState { get; set; }

    [ComponentReference]
    ICannonAimController CannonAimController;

    [ComponentReference]
    ICannonSteeringController CannonSteeringController;

    public UnitSet UnitSet;

    public FastUnitSet FastUnitSet;

    protected override void OnFixedUpdateState()
    {
        var targetGameObject = TargetSelectionState.GetCurrentTarget();
        FireMode targetFireMode = FireMode.HoldFire;

        if (targetGameObject != null)
        {
            var targetPosition = TargetSelectionState.GetCurrentTargetPosition();
            var unitClass = targetGameObject.GetComponent<IUnitClass>();

            // A target without a unit class component passes the filter; a target with one needs
            // its unit type and mobility in the set.
            if (targetPosition != null
                    && (unitClass == null || FastUnitSet.Contains(unitClass.UnitType, unitClass.MobilityType, true)) // Ignore target if it's not found in restricted units list
                    && CannonAimController.IsTargetVisible(targetPosition.Value)
                )
                targetFireMode = FireMode.ContinuoutFire;
        }

        // The mode is set on every step, so losing the target returns the cannon to hold fire.
        CannonSteeringController.SetFireMode(targetFireMode);
    }

    protected override void OnRegister()
    {
        ComponentReference.Init(this);

        // The lookup set is built from UnitSet only here, so later edits to UnitSet take effect
        // only after the state registers again.
        FastUnitSet = new FastUnitSet(UnitSet);
    }
}
