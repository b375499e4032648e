/*
 * Rams another unit whose type is in TypesToRam when this vehicle hits it. A contact inside Bounds
 * that lies ahead of the velocity, or inside BackBounds and not ahead of it, calls CrashRam with
 * this object on every ICrashable of that unit. Both boxes are in local space and drawn as gizmos.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class RamController : MonoBehaviour {

    public Bounds Bounds;
    public Bounds BackBounds;
    public UnitType[] TypesToRam;
	public float MinCollisionTime = 3.0f;

    private HashSet<UnitType> TypesToRamSet;

    [ComponentReference]
    private IVehicleController VehicleController;

    void Awake() {
        ComponentReference.Init(this);
        TypesToRamSet = new HashSet<UnitType>(TypesToRam);
    }

    public void OnCollisionEnter(Collision collision) {
        // Uses the root object so a hit on any child collider counts as the whole unit.
        var go = collision.collider.gameObject.transform.root.gameObject;

        if (go.tag == "Unit") {
            var infoC = go.GetComponent<IUnitClass>();
            if (infoC != null) {
                var type = infoC.UnitType;
                if (TypesToRamSet.Contains(type)) {

                    // A dot above .1 means the contact lies within about 84 degrees of the
                    // direction of travel; at zero velocity the normalized vector is zero, so only
                    // the back test can pass.
                    if (collision.contacts.Any(p => Bounds.Contains(transform.InverseTransformPoint(p.point))
                        && Vector3.Dot((p.point - transform.position).normalized, VehicleController.Velocity.normalized) > .1f)) {
                        DoRam(go);
                    }
                    else if (collision.contacts.Any(p => BackBounds.Contains(transform.InverseTransformPoint(p.point))
                        && Vector3.Dot((p.point - transform.position).normalized, VehicleController.Velocity.normalized) < .1f)) {
                        DoRam(go);
                    }
                }
            }
        }
    }

    private void DoRam(GameObject g) {
        var crashables = g.GetComponents<ICrashable>();
        foreach (var c in crashables) {
            c.CrashRam(base.gameObject);
        }
    }

    void OnDrawGizmosSelected() {
        DebugExtension.DrawBounds(Bounds, base.transform, Color.white);
        DebugExtension.DrawBounds(BackBounds, base.transform, Color.yellow);
    }

}
