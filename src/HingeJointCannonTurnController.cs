/*
 * Drives a turret's yaw through the motor of a HingeJoint on the Cannon object. SetCannonTurn
 * clamps the request to [-1, 1] and sets the motor's target velocity to TurnSpeed times it, and
 * death sets the velocity to zero. Angles are measured in the horizontal plane from the forward
 * direction captured in Start. Immobilization narrows the hinge to a window around its current
 * angle unless TurnOnImmobilize is set.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class HingeJointCannonTurnController : MonoBehaviour, ICannonTurnController, IDeathListener, IImmobilizeListener {
	
	/// <summary>
	/// Turret mesh/object
	/// </summary>
	public GameObject Cannon;
	
	/// <summary>
	/// Turret angular speed in degrees/second
	/// </summary>
	[FormerlySerializedAs("MaxSpinSpeed")]
	public float _TurnSpeed = 10f;
	
	public float TurnSpeed {
		get{ return _TurnSpeed; }
	}
	
	/// <summary>
	/// Current rotation state within [-1..1]
	/// where -1 is max right-side (clockwise)
	/// rotation angle and 1 is max left-side rotation.
	/// </summary>
	public float CannonTurn;
	public bool TurnOnImmobilize;
	public float ImmobilizeLimit = 30f;
	public float ImmobilizeAngle;
	
	[ComponentReference]
	IDeathController DeathController;
	
	Vector3 OriginalDirection;
	
	HingeJoint HingeJoint;
	
	public void SetCannonTurn(float turn) {
		if(IsDead)
			return;
		
		CannonTurn = Mathf.Max(-1f, Mathf.Min(1f, turn));
		OnTurnUpdate();
	}
	
	public float CannonMinAngle {
		get {
			HingeJoint joint = HingeJoint;
			// Without joint limits the full ±180° range is reported.
			return joint.useLimits ? joint.limits.min : -180f;
		}
	}
	
	public float CannonMaxAngle {
		get {
			HingeJoint joint = HingeJoint;
			return joint.useLimits ? joint.limits.max : 180f;
		}
	}
	
	public float CannonAngle {
		get {
			return GetCannonAngle(CannonDirection);
		}
	}
	
	public float GetCannonAngle(Vector3 direction) {
		Vector3 fwd = direction;
		fwd.y = 0;
		fwd.Normalize();
		Vector3 og = OriginalDirection;
		og.y = 0;
		og.Normalize();
		float angle = Vector3.Angle(og, fwd);
		// From forward (0,0,1) to right (1,0,0) the cross product is (0,1,0), so a clockwise turn
		// seen from above gives +90.
		if(Vector3.Cross(og, fwd).y < 0)
			angle *= -1f;//if the vector is counterclockwise the angle value is negative
		return angle;
	}
	
	public Vector3 CannonDirection {
		get {
			Vector3 fwd = Cannon.transform.forward;
			fwd.y = 0;//ignore the vertical rotation
			fwd.Normalize();
			return fwd;
		}
	}
	
	void Start() {
		OriginalDirection = CannonDirection;
	}
	
	bool IsDead {
		get { return DeathController.IsDead; }
	}
	
	public void OnDeath() {
		CannonTurn = 0;
		OnTurnUpdate();
	}
	
	void OnTurnUpdate() {
		HingeJoint j = HingeJoint;
		JointMotor motor = j.motor;
		motor.targetVelocity = TurnSpeed * CannonTurn;
		j.motor = motor;
		j.useMotor = true;
	}
	
	public void OnImmobilized(bool value) {
		if(!TurnOnImmobilize) {
			if(value) {
				HingeJoint j = HingeJoint;
				ImmobilizeAngle = j.angle;
				JointLimits limits = j.limits;
				
				// ImmobilizeLimit 30 at angle 12 gives limits from -3 to 27.
				limits.min = j.angle - ImmobilizeLimit / 2f;
				limits.max = j.angle + ImmobilizeLimit / 2f;
				j.limits = limits;
				j.useLimits = true;
			} else {
				HingeJoint j = HingeJoint;
				ImmobilizeAngle = j.angle;
				j.useLimits = false;
			}
		}
	}
	
	void Awake() {
		ComponentReference.Init(this);
		
		// The joint is looked up once, and OnTurnUpdate and the angle getters assume the Cannon
		// object has one.
		HingeJoint = Cannon.GetComponent<HingeJoint>();
	}
}
