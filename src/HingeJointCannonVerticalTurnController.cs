/*
 * Drives a cannon's elevation through a HingeJoint on the Cannon object rather than by moving its
 * transform. SetCannonVerticalTurn clamps the input to [-1, 1] and writes a motor target velocity
 * and hinge limits into the joint straight away. Awake caches that joint, so SetCannonVerticalTurn
 * must not run before Awake. The angle queries measure elevation against the world horizontal
 * plane.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class HingeJointCannonVerticalTurnController : MonoBehaviour, ICannonVerticalTurnController
{
    public GameObject Cannon;

    public float _CannonMinAngle; // Preserved for post-war Unity versions compat
    public float _CannonMaxAngle = 45;
    [FormerlySerializedAs("MaxSpinSpeed")]
    public float _TurnSpeed = 3; // Preserved fo post-war Unity versions compat

    public float CannonVerticalTurn;

    HingeJoint HingeJoint;



    public float CannonMinAngle { get { return _CannonMinAngle; } }
    public float CannonMaxAngle { get { return _CannonMaxAngle; } }
    public float TurnSpeed { get { return _TurnSpeed; } }
    public void SetCannonVerticalTurn(float turn)
    {
        // A turn of 2.5 becomes 1 and -7 becomes -1, so the motor target never exceeds TurnSpeed
        // in either direction.
        CannonVerticalTurn = Mathf.Max(-1, Mathf.Min(1, turn));
        OnTurnUpdate();
    }

    public float CannonVerticalAngle { get { return GetCannonVerticalAngle(Cannon.transform.forward); } }
    public float GetCannonVerticalAngle(Vector3 direction)
    {
        var flatDirection = direction;
        flatDirection.y = 0;

        // The sign works out to the sign of direction.y: pointing up at (0,1,1) gives +45, and
        // (0,-1,1) gives -45.
        var angle = Vector3.Angle(direction, flatDirection);
        var normal = Vector3.Cross(direction, flatDirection);
        if (Vector3.Cross(direction, normal).y < 0)
        {
            angle *= -1;
        }

        return angle;
    }



    void OnTurnUpdate()
    {
        var joint = HingeJoint;

        var motor = joint.motor;
        // The hinge counts angles with the opposite sign, so velocity and limits are negated: min
        // 0 and max 45 become hinge limits [-45, 0].
        motor.targetVelocity = TurnSpeed * -CannonVerticalTurn;
        joint.motor = motor;

        var limits = joint.limits;
        limits.max = -CannonMinAngle;
        limits.min = -CannonMaxAngle;
        joint.limits = limits;

        // The struct copies for motor and limits must be assigned back to the joint before the
        // motor is switched on.
        joint.useMotor = true;
    }



    void Awake()
    {
        HingeJoint = Cannon.GetComponent<HingeJoint>();
    }
}
