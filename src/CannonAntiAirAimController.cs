/*
 * Aims a turret at air targets along a straight line of fire. Both corrections are signed angles
 * between the ICannonFireController barrel direction and the direction to the target, taken in
 * this object's local frame. The horizontal correction is wrapped to fit the limited arc reported
 * by ICannonTurnController. Visibility is either a distance-and-cone test or a sphere cast along
 * the barrel, and muzzle speed and inaccuracy keep neutral values of 1 and 0.
 */
using UnityEngine;

public class CannonAntiAirAimController : MonoBehaviour, ICannonAimController {
    public float AimAngleTolerance = 3f;
    [ComponentReference(NotNull = false)]
    private ICannonVerticalTurnController CannonVerticalTurnController;
    /// <summary>
    /// True only when the optional reference, marked NotNull = false, was found; without it
    /// GetVerticalAngleCorrection returns 0.
    /// </summary>
    public bool HasVerticalTurn { get { return !(CannonVerticalTurnController == null); } }
    public float _StrikingDistance = 30f;
    public float StrikingDistance { get { return _StrikingDistance; } }
    public float StrikingFalloff = 1.2f;
    public float OuterStrikingDistance {
        get {
            // A falloff below 1 is clamped, so the outer range is never shorter than
            // StrikingDistance; the defaults give 30 * 1.2 = 36.
            return StrikingDistance * Mathf.Max(1f, StrikingFalloff);
        }
    }
    public float _BlindSpotDistance;
    public float BlindSpotDistance { get { return _BlindSpotDistance; } }
    [ComponentReference]
    private ICannonFireController CannonFireController;

    [ComponentReference]
    private ICannonTurnController CannonTurnController;

    public bool IsTargetVisible(Vector3 target) {
        ICannonFireController fc = CannonFireController;
        Vector3 v = target - fc.BarrelPosition;
        float a = Vector3.Angle(v, fc.BarrelDirection);
        // The full AimAngleTolerance is used as the cone's half-angle. With the defaults, a point
        // 35 away and 2 degrees off the barrel counts as visible.
        return v.magnitude < OuterStrikingDistance && a < AimAngleTolerance;
    }
    public bool UsePhysics = true;

    public bool IsTargetVisible(GameObject target) {
        ICannonFireController fc = CannonFireController;
        Vector3 direction = fc.BarrelDirection;
        direction.Normalize();
        if (UsePhysics) {
            RaycastHit hit;
            // The cast starts half a unit ahead of the barrel, uses radius 0.5, looks only at the
            // "Unit" layer and ignores triggers.
            if (
                Physics.SphereCast(
                    new Ray(
                        fc.BarrelPosition + direction * 0.5f,
                        direction
                    ),
                    0.5f,
                    out hit,
                    OuterStrikingDistance,
                    LayerMask.GetMask("Unit"),
                    QueryTriggerInteraction.Ignore
                )
            ) {
                Transform root = hit.collider.gameObject.transform.root;
                IDeathController dc = root.GetComponent<IDeathController>();
                ITeamAssignment ta = root.GetComponent<ITeamAssignment>();
                // Returns true when the first unit hit is the target itself. It also returns true
                // for a living unit, or one with no death controller, whose team assignment
                // reports it as allied with the target.
                return (root == target.transform.root || ((dc == null || !dc.IsDead) && ta != null && ta.IsAlly(target)));
            } else {
                return false;
            }
        } else {
            Vector3 targetPosition = target.transform.position;
            Rigidbody rb = target.GetComponent<Rigidbody>();
            if (rb != null) {
                // The rigidbody's centre of mass is preferred over the transform's pivot as the
                // aim point.
                targetPosition = rb.worldCenterOfMass;
            }
            return IsTargetVisible(targetPosition);
        }
    }

    public float GetAngleCorrection(Vector3 target) {
        ICannonTurnController tc = CannonTurnController;
        Vector3 targetDirection = transform.InverseTransformDirection(target - CannonFireController.BarrelPosition);
        targetDirection.y = 0;
        targetDirection.Normalize();
        Vector3 cannonDirection = transform.InverseTransformDirection(CannonFireController.BarrelDirection);
        cannonDirection.y = 0;
        cannonDirection.Normalize();

        float angle = Vector3.Angle(cannonDirection, targetDirection);

        // In Unity's left-handed frame the cross product's y is positive when the target lies
        // clockwise seen from above, so right turns are positive.
        if (Vector3.Cross(cannonDirection, targetDirection).y < 0) {
            angle *= -1;
        }
        // With midpoint m of the arc, a turn that would leave the window [m-180, m+180] goes the
        // other way round. For example, with min -90, max 90, the cannon at 170 and an angle of
        // +30, the sum 200 exceeds 180, so -330 is returned.
        if (tc.CannonMaxAngle - tc.CannonMinAngle < 359.99f) {
            float l = (tc.CannonMaxAngle + tc.CannonMinAngle) / 2f - 180;
            float r = (tc.CannonMaxAngle + tc.CannonMinAngle) / 2f + 180;
            float cannonAngle = tc.CannonAngle;
            if (cannonAngle + angle < l) {
                angle += 360;
            }
            if (cannonAngle + angle > r) {
                angle -= 360;
            }
        }
        return angle;
    }

    public float GetVerticalAngleCorrection(Vector3 target) {
        if (!HasVerticalTurn) {
            return 0;
        }
        ICannonFireController fc = CannonFireController;
        Vector3 targetDirection = gameObject.transform.InverseTransformDirection(target - CannonFireController.BarrelPosition);
        targetDirection.Normalize();
        Vector3 barrelDirection = gameObject.transform.InverseTransformDirection(fc.BarrelDirection);
        // Copying the target's x and z makes the two vectors differ only in y, so the angle
        // measures the elevation gap; it is negative when the target is lower than the barrel
        // points.
        barrelDirection.x = targetDirection.x;
        barrelDirection.z = targetDirection.z;

        float angle = Vector3.Angle(targetDirection, barrelDirection);

        if (targetDirection.y < barrelDirection.y) {
            angle *= -1;
        }
        return angle;
    }

    public float GetMuzzleSlowDown(Vector3 target) {
        return 1f;
    }
	
	public bool HasDistanceInaccuracy {
		get {
			return false;
		}
	}
	
	public float GetInaccuracy(float distance) {
		return 0f;
	}

    private void Awake() {
        // The [ComponentReference] fields that every method reads are assigned nowhere else in
        // this class.
        ComponentReference.Init(this);
    }
}
