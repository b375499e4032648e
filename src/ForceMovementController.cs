/*
 * Drives a physics body as a heading-based vehicle. The setters store throttle, turn, brake and
 * reverse unless the unit is dead or immobilized. Each FixedUpdate, UpdateForce turns the heading,
 * pushes along it and cancels sideways drift. The heading is TurnAngle about the body's up axis,
 * applied to the forward direction captured in Start rather than taken from the body's rotation.
 * Death or immobilization zeroes throttle and turn and applies full brake.
 */
using UnityEngine;

public class ForceMovementController : MonoBehaviour, IVehicleController, IThrottleController, ITurnController, IReverseController, IBrakeController, IDeathListener, IImmobilizeListener {
    [ComponentReference]
    private Rigidbody Rigidbody;
    public float _Brake;
    public bool _IsReverse;
    public float _Throttle;
    public float _Turn;
    [ComponentReference]
    private IDeathController DeathController;
    [ComponentReference]
    private IImmobilizable Immobilizable;
    public float _MaxSpeed = 30f;
    public float _MaxTurnSpeed = 120f;
    public float MaxForce = 10000f;
    public float SpeedFalloff = 10f;
    public float TurnAngle = 0f;
    private Vector3 OriginalForward;

    public float Brake { get { return _Brake; } private set { _Brake = value; } }
    public bool IsInPlace { get { return false; } }
    public float ReverseSpeed { get { return 10f; } }
    public bool IsReverse { get { return _IsReverse; } private set { _IsReverse = value; } }
    public float Throttle { get { return _Throttle; } private set { _Throttle = value; } }
    public float Turn { get { return _Turn; } private set { _Turn = value; } }

    public void SetBrake(float brake) { if (DeathController.IsDead) return; if (Immobilizable.IsImmobilized) return; Brake = brake; }
    public void SetThrottle(float throttle) { if (DeathController.IsDead) return; if (Immobilizable.IsImmobilized) return; Throttle = throttle; }
    public void SetTurn(float turn) { if (DeathController.IsDead) return; if (Immobilizable.IsImmobilized) return; Turn = turn; }
    public void SwitchInPlace(bool inPlace) { }
    public void SwitchReverse(bool isReverse) { if (DeathController.IsDead) return; if (Immobilizable.IsImmobilized) return; IsReverse = isReverse; }

    public Vector3 Position { get { return transform.position; } }
    /// <summary>
    /// Depends on Start having stored OriginalForward.
    /// </summary>
    public Vector3 Direction { get { return Quaternion.AngleAxis(TurnAngle, transform.up) * OriginalForward; } }
    public Quaternion Rotation { get { return Quaternion.AngleAxis(TurnAngle-Vector3.Angle(OriginalForward, Vector3.forward), transform.up); } }
    public Vector3 Velocity { get { return Rigidbody.velocity; } }
    /// <summary>
    /// Velocity along the heading, converted from metres per second to km/h by 3.6; negative when
    /// moving backward.
    /// </summary>
    public float Speed { get { return Vector3.Dot(Velocity, Direction) * 3.6f; } }
    public float TurnSpeed {
        get {
            // Angular speed converted to degrees per second and signed by the Y component of the
            // angular velocity.
            float turnSpeed = Rigidbody.angularVelocity.magnitude / Mathf.PI * 180f;
            if (Rigidbody.angularVelocity.y < 0f) turnSpeed *= -1;
            return turnSpeed;
        }
    }
    public float MaxSpeed { get { return _MaxSpeed; } }
    public float MaxTurnSpeed { get { return _MaxTurnSpeed; } }

    private void UpdateForce() {
        // TurnAngle is wrapped back into -180 to 180, so 185 becomes -175.
        TurnAngle += Turn * MaxTurnSpeed * Time.fixedDeltaTime;
        if (TurnAngle>180f) TurnAngle-=360f;
        if (TurnAngle<-180f) TurnAngle+=360f;

        Vector3 forceDirection = Direction.normalized;

        Vector3 force = forceDirection * MaxForce * Throttle;
        force *= IsReverse ? -1 : 1;
        // Thrust fades near MaxSpeed. With MaxSpeed 30 and falloff 10, thrust is full below 20
        // km/h, halved at 25, zero at 30 and reversed above.
        force *= Mathf.Min(1f, (MaxSpeed - Speed)/SpeedFalloff);

        Rigidbody rigidbody = Rigidbody;

        // Sideways axis relative to the heading. Its velocity component is removed every step as a
        // direct velocity change, so the body does not slide sideways.
        Vector3 correctionDirection = Vector3.Cross(transform.up, forceDirection);
        Vector3 correctionForce = Vector3.Dot(Velocity, correctionDirection) * correctionDirection;

        rigidbody.AddForce(-correctionForce, ForceMode.VelocityChange);
        rigidbody.AddForce(force, ForceMode.Force);

        // Brake force opposes the motion, scaled by Brake and capped by both MaxForce and mass
        // times speed, so slow motion gets a smaller push.
        Vector3 brakeForce = -Velocity.normalized * Mathf.Min(Velocity.magnitude*rigidbody.mass, MaxForce) * Brake;
        rigidbody.AddForce(brakeForce, ForceMode.Force);
    }

    private void FixedUpdate() {
        UpdateForce();
    }

    void IDeathListener.OnDeath () {
        Turn = 0f;
        Throttle = 0f;
        Brake = 1f;
    }
    void IImmobilizeListener.OnImmobilized (bool value) {
        Turn = 0f;
        Throttle = 0f;
        Brake = 1f;
    }

    private void Awake () { ComponentReference.Init (this); }
    private void Start () { OriginalForward = transform.forward; }
}
