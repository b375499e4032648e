/*
 * Turns a whole wheeled vehicle to aim its fixed cannon, by driving its left and right wheels in
 * opposite directions. Each tick, in Update or in FixedUpdate while SuperSpeed is on, it measures
 * the current yaw rate. It adds torque while the vehicle turns slower than |CannonTurn| ×
 * TurnSpeed and brakes while it turns faster. It brakes fully when the input is near zero. The
 * angle is the heading on the ground plane relative to the heading at Start, positive toward the
 * right.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class WheelCannonTurnController : MonoBehaviour, ICannonTurnController
{
    public float CannonTurn;

    Vector3 OriginalDirection;

    [ComponentReference]
    Rigidbody Rigidbody;

    public WheelCollider[] LeftWheels;
    public WheelCollider[] RightWheels;

    public Vector3 _CannonAnchor = new Vector3(0, 0, 0); // Preserved for post-war Unity versions compat
    public float MaxTorque = 1000;
    public float MaxBrake = 1000;
    [FormerlySerializedAs("MaxSpeed")]
    public float _TurnSpeed = 10; // Preserved for post-war Unity versions compat
    public float SpeedFalloff = 2;



    public float TurnSpeed { get { return _TurnSpeed; } }
    public float CannonMinAngle { get { return -180; } }
    public float CannonMaxAngle { get { return 180; } }



    public float CannonAngle { get { return GetCannonAngle(CannonDirection); } }
    public float GetCannonAngle(Vector3 direction)
    {
        var cannonDirection = CannonDirection;
        cannonDirection.y = 0;
        cannonDirection.Normalize();

        var transformDirection = OriginalDirection;
        transformDirection.y = 0;
        transformDirection.Normalize();

        var angle = Vector3.Angle(transformDirection, cannonDirection);
        var normal = Vector3.Cross(transformDirection, cannonDirection);
        if (normal.y < 0)
        {
            angle *= -1;
        }

        return angle;
    }



    bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }



    public Vector3 CannonAnchor { get { return gameObject.transform.TransformPoint(_CannonAnchor); } }
    public Vector3 CannonDirection
    {
        get
        {
            var direction = gameObject.transform.forward;
            direction.y = 0;
            return direction.normalized;
        }
    }



    public void SetCannonTurn(float turn)
    {
        CannonTurn = Mathf.Max(-1, Mathf.Min(1, turn));
    }



    /// <summary>
    /// Converts yaw rate from rad/s to degrees per second: 1 rad/s becomes about 57.3.
    /// </summary>
    float CurrentTurnSpeed { get { return Mathf.Abs(Rigidbody.angularVelocity.y) / (2 * Mathf.PI) * 360; } }
    float CurrentTorque
    {
        get
        {
            var speed = CurrentTurnSpeed;
            var desiredSpeed = Mathf.Abs(CannonTurn) * TurnSpeed;

            // Torque ramps down as the gap to the target shrinks. With TurnSpeed 10 and full input
            // at 9 deg/s, the result is 1000 × (1/2) = 500. At or above the target it is 0.
            return MaxTorque * Mathf.Max(0, Mathf.Min(1, (desiredSpeed - speed) / SpeedFalloff));
        }
    }
    /// <summary>
    /// Equal and opposite halves on each side make the vehicle spin in place; the sign of
    /// CannonTurn picks the direction.
    /// </summary>
    float CurrentLeftTorque { get { return Mathf.Sign(CannonTurn) * CurrentTorque / 2; } }
    float CurrentRightTorque { get { return -Mathf.Sign(CannonTurn) * CurrentTorque / 2; } }
    float CurrentBrake
    {
        get
        {
            // Below 1% input the wheels get full brake. Otherwise braking ramps with overspeed: 14
            // deg/s against a target of 10 gives (4/2), clamped to 1, so 1000.
            if (Mathf.Abs(CannonTurn) < 0.01f)
            {
                return MaxBrake;
            }
            var speed = Mathf.Abs(CurrentTurnSpeed);
            var desiredSpeed = Mathf.Abs(CannonTurn) * TurnSpeed;

            return MaxBrake * Mathf.Max(0, Mathf.Min(1, (speed - desiredSpeed) / SpeedFalloff));
        }
    }
    float CurrentLeftBrake { get { return CurrentBrake/2; } }
    float CurrentRightBrake { get { return CurrentBrake/2; } }

    void UpdateTurn()
    {
        var leftTorque = CurrentLeftTorque;
        var leftBrake = CurrentLeftBrake;
        foreach (var leftWheel in LeftWheels)
        {
            // Each side's share is split evenly across its wheels: a left torque of 500 on two
            // wheels gives 250 each.
            leftWheel.motorTorque = leftTorque / LeftWheels.Length;
            leftWheel.brakeTorque = leftBrake / LeftWheels.Length;
        }

        var rightTorque = CurrentRightTorque;
        var rightBrake = CurrentRightBrake;
        foreach (var rightWheel in RightWheels)
        {
            rightWheel.motorTorque = rightTorque / RightWheels.Length;
            rightWheel.brakeTorque = rightBrake / RightWheels.Length;
        }
    }



    void FixedUpdate()
    {
        if (UseFixedUpdate)
        {
            UpdateTurn();
        }
    }

    void Update()
    {
        if (!UseFixedUpdate)
        {
            UpdateTurn();
        }
    }



    void Start()
    {
        // Captured at Start as the zero heading for GetCannonAngle.
        OriginalDirection = CannonDirection;
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
