/*
 * Aims a direct-fire turret through ITurretFireController. The horizontal correction is signed and
 * wrapped to the ICannonTurnController arc, and the elevation correction is measured in local
 * space. When UseAirStrikingDistance is set, the range grows for steeply elevated targets. The
 * cone test and the sphere-cast check both use that target-dependent range times StrikingFalloff_.
 * Muzzle speed and inaccuracy stay neutral at 1 and 0.
 */
using UnityEngine;

public class CannonDirectAimController : MonoBehaviour, ICannonAimController {
    public float AimAngleTolerance = 3f;
    public bool UseAirStrikingDistance = false;
    public float _StrikingDistance = 30f;
    public float AirStrikingAngle = 30f;
    public float AirStrikingBonus = 1.666f;
    [ComponentReference(NotNull = false)]
    private ICannonVerticalTurnController CannonVerticalTurnController;
    /// <summary>
    /// False when the optional vertical turn reference is absent, which makes
    /// GetVerticalAngleCorrection return 0.
    /// </summary>
    public bool HasVerticalTurn { get { return !(CannonVerticalTurnController == null); } }
    
    public float StrikingDistance { get { return _StrikingDistance; } }
    private float GetStrikingDistance(Vector3 target) {
        if (!UseAirStrikingDistance) {
            return StrikingDistance;
        }
        // differenceFlat keeps its y. Its angle to the flattened copy is the target's elevation
        // seen from this object's position, and it is unsigned, so targets below count as well.
        Vector3 differenceFlat = transform.position - target;
        Vector3 differenceProjection = differenceFlat;
        differenceProjection.y = 0;
        float angle = Vector3.Angle(differenceFlat, differenceProjection);
        float ret = StrikingDistance;
        // The bonus ramps in over AirStrikingAngle * 0.2 degrees above AirStrikingAngle; with the
        // defaults, t runs from 0 at 30 degrees to 1 at 36. At 33 degrees the range is 30 * 1.333
        // = 40, and from 36 degrees on it is about 50.
        float t = Mathf.Clamp((angle - AirStrikingAngle) / (AirStrikingAngle * 0.2f), 0, 1);
        ret *= Mathf.Lerp(1f, AirStrikingBonus, t);
        return ret;
    }

    private float GetOuterStrikingDistance(Vector3 target) {
        return GetOuterStrikingDistance(GetStrikingDistance(target));
    }

    private float GetOuterStrikingDistance(float distance) {
        // A StrikingFalloff_ below 1 is clamped; the default 1.03 turns 30 into 30.9.
        return distance * Mathf.Max(1f, StrikingFalloff_);
    }

    public float _BlindSpotDistance;
    public float BlindSpotDistance { get { return _BlindSpotDistance; } }
    [ComponentReference]
    private ITurretFireController TurretFireController;

    [ComponentReference]
    private ICannonTurnController CannonTurnController;

    public bool IsTargetVisible(Vector3 target) {
        Vector3 v = target - TurretFireController.BarrelPosition;
        float a = Vector3.Angle(v, TurretFireController.BarrelDirection);
        // The full tolerance is the cone's half-angle, and the range is the one computed for this
        // particular point.
        return v.magnitude < GetOuterStrikingDistance(target) && a < AimAngleTolerance;
    }

    public bool UsePhysics = true;
    public float StrikingFalloff_ = 1.03f;

    public bool IsTargetVisible(GameObject target) {
        Vector3 direction = TurretFireController.BarrelDirection;
        direction.Normalize();
        if (UsePhysics) {
            RaycastHit hit;
            // The cast length is the outer range for the target's transform position, so a high
            // target lengthens the cast.
            if (
                Physics.SphereCast(
                    new Ray(
                        TurretFireController.BarrelPosition + direction * 0.5f,
                        direction
                    ),
                    0.5f,
                    out hit,
                    GetOuterStrikingDistance(target.transform.position),
                    LayerMask.GetMask("Unit"),
                    QueryTriggerInteraction.Ignore
                )
            ) {
                Transform root = hit.collider.gameObject.transform.root;
                IDeathController dc = root.GetComponent<IDeathController>();
                ITeamAssignment ta = root.GetComponent<ITeamAssignment>();
                // A hit on the target, or on a living unit allied to it, counts as visible.
                return (root == target.transform.root || ((dc == null || !dc.IsDead) && ta != null && ta.IsAlly(target)));
            } else {
                return false;
            }
        } else {
            Vector3 targetPosition = target.transform.position;
            Rigidbody rb = target.GetComponent<Rigidbody>();
            if (rb != null) {
                // With the rigidbody present, the range in the fallback test is computed from the
                // centre of mass.
                targetPosition = rb.worldCenterOfMass;
            }
            return IsTargetVisible(targetPosition);
        }
    }

    public float GetAngleCorrection(Vector3 target) {
        Vector3 targetDirection = transform.InverseTransformDirection(target - TurretFireController.BarrelPosition);
        targetDirection.y = 0;
        targetDirection.Normalize();
        Vector3 cannonDirection = transform.InverseTransformDirection(TurretFireController.BarrelDirection);
        cannonDirection.y = 0;
        cannonDirection.Normalize();

        float angle = Vector3.Angle(cannonDirection, targetDirection);

        // A positive y means the target lies clockwise seen from above, so right turns come out
        // positive.
        if (Vector3.Cross(cannonDirection, targetDirection).y < 0) {
            angle *= -1;
        }
        ICannonTurnController tc = CannonTurnController;
        // For an arc from 0 to 180, the window is [-90, 270]. With the cannon at 10 and an angle
        // of -120, the sum -110 falls below -90, so +240 is returned, which stays inside the arc.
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
        Vector3 targetDirection = gameObject.transform.InverseTransformDirection(target - TurretFireController.BarrelPosition);
        targetDirection.Normalize();
        Vector3 barrelDirection = gameObject.transform.InverseTransformDirection(TurretFireController.BarrelDirection);
        // After the copy only y differs, so the angle is the elevation gap, made negative when the
        // target is lower.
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
        // TurretFireController and CannonTurnController, read by every aiming method, are assigned
        // nowhere else in this class.
        ComponentReference.Init(this);
    }
}
