/*
 * Aims an indirect-fire cannon. The horizontal correction is the signed angle from barrel to
 * target. The elevation solves the ballistic arc for the fire controller's muzzle speed under
 * Physics.gravity. Close shots get a reduced muzzle speed, and spread grows with distance.
 */
using UnityEngine;

public class CannonArtilleryAimController : MonoBehaviour, ICannonAimController {
    [ComponentReference]
    private ICannonFireController CannonFireController;
    public float AimAngleTolerance = 3f;
    public float _StrikingDistance = 30f;
    public float StrikingDistance { get { return _StrikingDistance; } }
    public float _BlindSpotDistance;
    public float BlindSpotDistance { get { return _BlindSpotDistance; } }

    public bool IsTargetVisible(Vector3 target) {
        float cAngle = GetAngleCorrection(target);
        float cVertAngle = GetVerticalAngleCorrection(target);
        float tDist = Vector3.Distance(target, CannonFireController.BarrelPosition);
        // Both angles must lie within half the tolerance, 1.5 degrees by default. The distance
        // must lie in [BlindSpotDistance, StrikingDistance], inclusive at both ends.
        bool ret = Mathf.Abs(cAngle) < AimAngleTolerance / 2f && Mathf.Abs(cVertAngle) < AimAngleTolerance / 2f && tDist >= BlindSpotDistance && tDist <= StrikingDistance;
        return ret;
    }

    public bool IsTargetVisible(GameObject gameObject) {
        return IsTargetVisible(gameObject.transform.position);
    }

    public float GetAngleCorrection(Vector3 target) {
        ICannonFireController cfc = CannonFireController;
        // The result stays in [-180, 180]; it is not wrapped against any turn range.
        Vector3 targetDirection = gameObject.transform.InverseTransformDirection((target - cfc.BarrelPosition));
        targetDirection.y = 0;
        Vector3 cannonDirection = gameObject.transform.InverseTransformDirection(cfc.BarrelDirection);
        cannonDirection.y = 0;

        float angle = Vector3.Angle(cannonDirection, targetDirection);

        if (Vector3.Cross(cannonDirection, targetDirection).y < 0) {
            angle *= -1;
        }

        return angle;
    }

    private float GetVerticalAngle(Vector3 target, float muzzleSlowDown) {
        ICannonFireController fc = CannonFireController;
        float muzzleSpeed = fc.MuzzleSpeed * muzzleSlowDown;
        Vector3 loc = (target - fc.BarrelPosition);
        Vector3 hLoc = (loc);
        hLoc.y = 0;
        float d = hLoc.magnitude;
        // A target less than 1 unit away horizontally gets a straight-up 90 degrees.
        if (d < 1) {
            return 90;
        }
        float d2 = d * d;
        float h = target.y - fc.BarrelPosition.y;
        float g = Physics.gravity.magnitude;
        float v = muzzleSpeed;
        float v2 = v * v;
        // r equals (d²/v⁴)(v⁴ - g(g·d² + 2h·v²)), the scaled discriminant of the launch-angle
        // equation. Below 0.01 the target is at or past the limit of reach, so 90 is returned.
        float r = (d2)-(g * g * d2 * d2) / (v2 * v2) - (2 * g * d2 * h) / (v2);
        if (r < 0.01) {
            return 90;
        }
        // Takes the flatter solution, tan a = (v² - √disc)/(g·d). For example, v 20, g 9.81, d 20
        // and h 0 give x ≈ 0.262, so a ≈ 14.7 degrees.
        float x = (-d + Mathf.Sqrt(r)) / (-g * d2 / (v2));
        float a = Mathf.Atan(x);
        a *= Mathf.Rad2Deg;
        Vector3 barrelDirection = fc.BarrelDirection;
        barrelDirection.y = 0;
        return a;
    }

    public float GetVerticalAngleCorrection(Vector3 target) {
        ICannonFireController cfc = CannonFireController;

        Vector3 barrelDirection = cfc.BarrelDirection;
        // Vector3.Angle is unsigned, so this is the barrel's tilt from horizontal without its
        // sign.
        float horizontalAngle = Vector3.Angle(barrelDirection, new Vector3(barrelDirection.x, 0, barrelDirection.z));
        float a = GetVerticalAngle(target, CannonFireController.MuzzleSlowDown);

        return a - horizontalAngle;
    }

    public float GetMuzzleSlowDown(Vector3 target) {
        ICannonFireController cfc = CannonFireController;
        float muzzleSlowDown = 1f;
        float angle = GetVerticalAngle(target, 1);
        // A shot needing under 22.5 degrees at full speed uses 80% speed instead, giving a steeper
        // arc. The 14.7-degree example becomes about 25 degrees at speed 16.
        if (angle < 22.5f) {
            muzzleSlowDown = 0.8f;
            angle = GetVerticalAngle(target, muzzleSlowDown);
        }
        return muzzleSlowDown;
    }
	
	public bool HasDistanceInaccuracy {
		get {
			return true;
		}
	}
	
	public float GetInaccuracy(float distance) {
        // Ratio is the distance over the striking distance, both capped at FarInaccuracyDistance.
        // Spread blends from CloseInaccurracy at 0 to FarInaccuracy at StrikingDistance and keeps
        // rising beyond it. With the defaults, 15 gives 2, 30 gives 3 and 60 gives 5; Max floors
        // the result at 0.
        float Ratio = Mathf.Min(FarInaccuracyDistance, distance) / Mathf.Min(FarInaccuracyDistance, StrikingDistance);
		return Mathf.Max(0f, CloseInaccurracy * (1 - Ratio) + FarInaccuracy * Ratio);
	}
	
	public float FarInaccuracy = 3.0f;
	public float FarInaccuracyDistance = 300.0f;
	public float CloseInaccurracy = 1.0f;

    public bool HasVerticalTurn {
        get { return true; }
    }

    private void Awake() {
        // Every method reads CannonFireController, which is assigned nowhere else in this class.
        ComponentReference.Init(this);
    }
}
