using UnityEngine;
using System.Collections.Generic;

/// <summary> State that assigns target(s) based on detected enemies </summary>
[System.Serializable]
public class TargetSelectionState : TargetSelectionStateBase {
    [ComponentReference]
    private ICannonFireController CannonFireController;
    
    /// <summary> Project trajectory forward, based upon velocity </summary>
    public float ProjectTrajectory;
    /// <summary> Multiply Trajectory prediction with velocity </summary>
    public bool VelocityProjectTrajectory;
    /// <summary> Usage of forward direction instead sideways direction, for trajectory prediction</summary>
    public bool UseForwardDirection;

    private List<TargetSelectionStateBase> InheritImmediate;
    private List<TargetSelectionStateBase> InheritNear;
    private List<TargetSelectionStateBase> InheritFar;

    /// <summary>
    /// Prefer Parts instead of vehicle centre of mass, can lead to unexpected behaviour, that's however fixable with the correct precaution
    /// </summary>
    public bool PreferParts = true;

    /// <summary> Enable basic gravity correction </summary>
    public bool UseGravityCorrection = true;

    public TargetSelectionState() {
        InheritImmediate = new List<TargetSelectionStateBase>();
        InheritFar = new List<TargetSelectionStateBase>();
        InheritNear = new List<TargetSelectionStateBase>();
    }

    /// <summary> Fixed state that gets targeted first </summary>
    public override GameObject GetImmediateTarget() {
        // Inherited states are asked in the order they were added, before this state's own target.
        foreach (TargetSelectionStateBase include in InheritImmediate) {
            GameObject go = include.GetImmediateTarget();
            if (go != null) return go;
        }
        return base.GetImmediateTarget();
    }

    /// <summary> Fixed state that gets targeted secondly </summary>
    public override GameObject GetNearTarget() {
        foreach (TargetSelectionStateBase include in InheritNear) {
            GameObject go = include.GetNearTarget();
            if (go != null) return go;
        }
        return base.GetNearTarget();
    }

    /// <summary> Fixed state that gets targeted last </summary>
    public override GameObject GetFarTarget() {
        foreach (TargetSelectionStateBase include in InheritFar) {
            GameObject go = include.GetFarTarget();
            if (go != null) return go;
        }
        return base.GetFarTarget();
    }

    /// <summary>
    /// Get position for the given target <br />
    /// Depending on the current settings, this position may be a projected position based on trajectory, and also involvement of velociy
    /// </summary>
    /// <returns> Target position, if target is present. Otherwise null </returns>
    public override Vector3? GetTargetPosition(GameObject target) {
        if (target == null) return null;
        TargetSelectionState state = this;

        // Baseline Target position
        Vector3 position = target.transform.position;
        IGameTarget gameTarget = target.GetComponent<IGameTarget>();
        Rigidbody rootRigidbody = null;
        if (gameTarget != null) rootRigidbody = gameTarget.Rigidbody;

        if (rootRigidbody != null) {
            // With a rigidbody the aim point is its centre of mass rather than the transform
            // origin.
            position = rootRigidbody.worldCenterOfMass;
            if (state.VelocityProjectTrajectory && CannonFireController != null) {
                float dist = Vector3.Distance(position, GameObject.transform.position);
                // Flight time is approximated as straight-line distance divided by muzzle speed.
                // Example: 200 units at speed 100 gives 2 s, and ProjectTrajectory 0.5 stretches
                // that to 3 s.
                float dur = dist / CannonFireController.MuzzleSpeed;
                dur *= 1f + ProjectTrajectory;
                if (state.UseForwardDirection) {
                    // Forward mode moves the speed along the target's facing instead of its actual
                    // velocity.
                    position += rootRigidbody.velocity.magnitude * target.transform.forward * dur;
                }
                else {
                    position += rootRigidbody.velocity * dur;
                }
            } else if (ProjectTrajectory > 0) {
                // Without velocity projection, ProjectTrajectory is used as a fixed lead time in
                // seconds.
                position += rootRigidbody.velocity * ProjectTrajectory;
            }
        }

        if (state.UseGravityCorrection && CannonFireController != null) {
            float dist = Vector3.Distance(position, GameObject.transform.position);
            float dur = dist / CannonFireController.MuzzleSpeed;

            //y = v0y t + y0 + 1/2 g t * t
            Vector3 gravityCorrection = (-Physics.gravity) * dur * dur / 2;
            position += gravityCorrection;
        }

        return position;
    }


    public void AddInheritImmediate(TargetSelectionStateBase target) {
        InheritImmediate.Add(target);
    }

    public void AddInheritNear(TargetSelectionStateBase target) {
        InheritNear.Add(target);
    }

    public void AddInheritFar(TargetSelectionStateBase target) {
        InheritFar.Add(target);
    }

    protected override void OnRegister() {
        // Component references must be resolved before the base registers.
        ComponentReference.Init(this);
        base.OnRegister();
    }
}
