/*
 * Applies simple aerodynamic forces to a plane's Rigidbody on every physics step. Lift follows a
 * piecewise curve over the angle of attack. Drag comes from sideslip plus the air brake. Drag
 * torque comes from the pitch and yaw inputs, and roll torque from the roll input. All of these
 * scale with the square of the speed relative to the plane controller's BaseSpeed. The control
 * setters are ignored once the plane is dead; at death the inputs are fixed to a nose-down roll
 * and the roll torque switches to a constant spin.
 */
using System;
using UnityEngine;

public class PlaneAeroController : MonoBehaviour, IAeroController, IPlanePitchController, IPlaneYawController, IPlaneRollController, IAirBrakeController, IDeathListener, IImmobilizeListener, IBrakeController
{
    public float MaxLiftForce = 30000;
    public float MaxDragForce = 5000;
    public float MaxDragTorque = 1000;
    /// <summary>
    /// Degrees by which a full pitch or yaw input of 1 tilts the drag torque direction away from
    /// the nose.
    /// </summary>
    public float MaxPitchAngle = 7;
    public float MaxYawAngle = 7;
    /// <summary>
    ///	Amount of airbrake force to apply when this.Brake == 1.
    /// </summary>
    public float MaxAirBrakeForce = 50000;
    /// <summary>
    ///		The angle of attack (deg) at which the wings stall.
    /// </summary>
    public float _MinStallAngle = -20;
    /// <summary>
    ///		The angle of attack (deg) where lift is zero.
    /// </summary>
    public float _ZeroLiftAngle = -3;
    /// <summary>
    ///		The angle of attack (deg) at which the wings stall.
    /// </summary>
    public float _MaxStallAngle = 20;
    /// <summary>
    ///		Minimum angle, you can fly by just pitching.
    /// </summary>
    public float _MinSafeAngle = -7;
    /// <summary>
    ///		Maximum angle, you can fly by just pitching.
    /// </summary>
    public float _MaxSafeAngle = 16;
    /// <summary>
    ///		Some handling for the drag torque/yaw at high angles. Turns down the degree of drag torque
    /// </summary>
    public float DragTorqueFalloff = 3;
    public float MaxRollSpeed = 90;
    public float MaxRollTorque = 5000;
    [ComponentReference]
    private IDeathController DeathController;
    [ComponentReference]
    private IImmobilizable Immobilizable;
    [ComponentReference]
    private Rigidbody Rigidbody;
    [ComponentReference]
    private IPlaneController PlaneController;

    /// <summary>
    /// The backing fields are public so they are serialized; code outside this class can only
    /// change them through the setters, which check for death.
    /// </summary>
    public float _PitchAmount;
    public float _YawAmount;
    public float _RollAmount;
    public float _Brake;

    public float PitchAmount
    {
        get { return this._PitchAmount; }
        private set { this._PitchAmount = value; }
    }

    public float YawAmount
    {
        get { return this._YawAmount; }
        private set { this._YawAmount = value; }
    }

    public float RollAmount
    {
        get { return this._RollAmount; }
        private set { this._RollAmount = value; }
    }

    public float Brake
    {
        get { return this._Brake; }
        private set { this._Brake = value; }
    }

    public void SetPitch(float amount)
    {
        // Once dead, the inputs stay at the values OnDeath set.
        if (this.DeathController.IsDead)
        {
            return;
        }

        this.PitchAmount = amount;
    }

    public void SetYaw(float amount)
    {
        if (this.DeathController.IsDead)
        {
            return;
        }

        this.YawAmount = amount;
    }

    public void SetRoll(float amount)
    {
        if (this.DeathController.IsDead)
        {
            return;
        }

        this.RollAmount = amount;
    }

    public void SetBrake(float brake)
    {
        if (this.DeathController.IsDead)
        {
            return;
        }

        this.Brake = brake;
    }

    public float MinStallAngle
    {
        get { return this._MinStallAngle; }
    }

    public float ZeroLiftAngle
    {
        get { return this._ZeroLiftAngle; }
    }

    public float MaxStallAngle
    {
        get { return this._MaxStallAngle; }
    }

    	/// <summary>
	///		The angle at which lift is zero is not necessarily the same as where the plane flys at contant level.
	/// </summary>
	/// <value>The neutral angle.</value>
	public float NeutralAngle
	{
		get
		{
            IPlaneController planeController = this.PlaneController;

			// Speed as a ratio of BaseSpeed; for example, 50 against 100 gives 0.5, so
			// speed-squared forces drop to a quarter.
			float speed = planeController.Speed / planeController.BaseSpeed;

			Vector3 gravityDir = -Physics.gravity.normalized;
			Vector3 gravityForce = -Physics.gravity * Rigidbody.mass;
			

			Vector3 liftDir = this.LiftDirection;
			float liftAmount = gravityForce.magnitude;
			// Dividing by the cosine between the lift direction and up means a banked lift vector
			// needs more total lift to hold the weight.
			liftAmount /= Vector3.Dot(liftDir, gravityDir);


			Vector3 localVelocity = this.transform.InverseTransformDirection(Rigidbody.velocity);
			Vector3 veloDir = localVelocity;
			localVelocity.x = 0;

			// Undoes the speed-squared and sideslip scaling that LiftAmount applies, giving the
			// unscaled lift the curve must produce.
			liftAmount /= speed*speed * Vector3.Dot(localVelocity.normalized, veloDir.normalized);

			// Maps the needed lift back onto the linear part of the lift curve. For example, 15000
			// of 30000 gives t = 0.5 and an angle of -3 + 0.5 * 23 = 8.5 degrees; Lerp clamps t,
			// so the result never passes the stall angles.
			if (liftAmount > 0)
				return Mathf.Lerp(ZeroLiftAngle, MaxStallAngle, liftAmount / MaxLiftForce);
			else
				return Mathf.Lerp(ZeroLiftAngle, MinStallAngle, liftAmount / -MaxLiftForce);
		}
	}

    public float MinSafeAngle
    {
        get { return this._MinSafeAngle; }
    }

    public float MaxSafeAngle
    {
        get { return this._MaxSafeAngle; }
    }

    	/// <summary>
	///		Gets the angle between speed vector and (horizontal) facing plane. In degrees.
	/// </summary>
	/// <value>The angle of attack.</value>
	public float  AngleOfAttack 
	{
		get
		{
            Vector3 localVelocity = this.transform.InverseTransformDirection(Rigidbody.velocity);
            // Dropping the sideways component keeps the angle in the pitch plane, so sideslip does
            // not count as angle of attack.
            localVelocity.x = 0;
            float result = Vector3.Angle(localVelocity, Vector3.forward);
            // The sign follows the local vertical velocity. For local velocity (0, -1, 10) the
            // cross product's x is 1, so the result stays at about +5.7 degrees; with the nose
            // below the flight path it turns negative.
            if (Vector3.Cross(Vector3.forward, localVelocity).x < 0)
                result *= -1;

            return result;
        }
	}

    public Vector3 RollDirection
    {
        get { return this.Rigidbody.velocity.normalized; }
    }

    public Vector3 YawDirection
    {
        get { return Vector3.Cross(Rigidbody.velocity, this.transform.right).normalized; }
    }

    public Vector3 PitchDirection
    {
        get { return Vector3.Cross(Rigidbody.velocity, this.transform.up).normalized; }
    }

    public Vector3 ForwardDirection
    {
        get { return Rigidbody.velocity.normalized; }
    }

    public Vector3 LiftDirection
    {
        get { return Vector3.Cross(Rigidbody.velocity, transform.right).normalized; }
    }

    public float LiftAmount
    {
        get
        {
            float lift = 0.0f;

            IPlaneController planeController = this.PlaneController;

            float speed = planeController.Speed / planeController.BaseSpeed;

            Vector3 localVelocity = this.transform.InverseTransformDirection(Rigidbody.velocity);
            Vector3 velocityDirection = localVelocity;
            localVelocity.x = 0;
            float aoa = this.AngleOfAttack;

            

            // With the defaults, 8.5 degrees gives (8.5 + 3) / 23 = 0.5, or 15000 lift. Past the
            // stall, lift fades to zero over 15 degrees, so 27.5 degrees also gives 15000, and
            // -27.5 degrees gives -15000.
            if (aoa > MaxStallAngle)
                lift = Mathf.Lerp(MaxLiftForce, 0.0F, (aoa - MaxStallAngle) / 15.0F);
            else if (aoa < MinStallAngle)
                lift = Mathf.Lerp(-MaxLiftForce, 0.0F, (aoa - MinStallAngle) / -15.0F);
            else if (aoa > ZeroLiftAngle)
                lift = Mathf.Lerp(0.0F, MaxLiftForce, (aoa - ZeroLiftAngle) / (MaxStallAngle - ZeroLiftAngle));
            else
                lift = Mathf.Lerp(0.0F, -MaxLiftForce, (aoa - ZeroLiftAngle) / (MinStallAngle - ZeroLiftAngle));

            // The dot product is the cosine of the sideslip, so flying fully sideways gives zero
            // lift.
            lift *= speed * speed * Vector3.Dot(localVelocity.normalized, velocityDirection.normalized);
            
            return lift;
        }
    }

    public Vector3 LiftForce
    {
        get
        {
            Vector3 liftDirection = Vector3.Cross(Rigidbody.velocity, transform.right).normalized;
            float lift = this.LiftAmount;

            Vector3 liftForce = liftDirection * lift;
            return liftForce;
        }
    }

    	/// <summary>
	///		Gets the amount of drag based on the cros product of speed de normalized and forward and the max air brake.
	/// </summary>
	/// <value>The drag amount.</value>
	public float DragAmount 
	{
		get 
		{
            IPlaneController planeController = this.PlaneController;
            float speed = planeController.Speed / planeController.BaseSpeed;


            // The cross product's magnitude is the sine of the angle between velocity and nose,
            // plus a 0.2 base. Flying straight at BaseSpeed gives 0.2 * 5000 = 1000.
            float drag = ((Vector3.Cross(Rigidbody.velocity.normalized, transform.forward).magnitude) + 0.2f) * speed * speed * MaxDragForce;

            // A full brake at BaseSpeed adds another 50000 on top.
            drag += Brake * speed * speed * MaxAirBrakeForce;
            
			return drag;
		}
	}

    public Vector3 DragForce
    {
        get
        {
            Vector3 dragDirection = -Rigidbody.velocity.normalized;
            float drag = this.DragAmount;
            return dragDirection * drag;
        }
    }

    public Vector3 DragTorqueDirection
    {
        get
        {
            // The inputs tilt the nose direction; for example, pitch 1 rotates it 7 degrees about
            // the local x axis.
            Quaternion localOrientation = Quaternion.Euler(this.PitchAmount * MaxPitchAngle, this.YawAmount * MaxYawAngle, 0);
            Vector3 localTorqueDirection = localOrientation * Vector3.forward;

            return this.transform.TransformDirection(localTorqueDirection);
        }
    }

    public float DragTorqueAmount
    {
        get
        {
            IPlaneController planeController = this.PlaneController;
            float speed = (planeController.Speed) / planeController.BaseSpeed;

            // Grows with the misalignment between velocity and the tilted direction, capped at
            // DragTorqueFalloff degrees and squared. For example, 1.5 degrees with the default 3
            // gives 0.5, squared to 0.25 of full torque.
            float falloff = Mathf.Clamp(Vector3.Angle(Rigidbody.velocity.normalized, this.DragTorqueDirection) / DragTorqueFalloff, 0, 1);
            falloff = falloff * falloff;

            return falloff * speed * speed * MaxDragTorque;
        }
    }

    public Vector3 DragTorque
    {
        get
        {
            // A torque about Cross(a, b) turns a toward b, so this swings the tilted direction,
            // and the plane with it, toward the velocity.
            Vector3 torqueDirection = Vector3.Cross(this.DragTorqueDirection, Rigidbody.velocity).normalized;
            float torque = this.DragTorqueAmount;

            return torqueDirection * torque;
        }
    }

    public Vector3 RollTorque
    {
        get
        {
            IPlaneController planeController = this.PlaneController;
            float speed = (planeController.Speed) / planeController.BaseSpeed;

            Vector3 direction = this.transform.forward;
            Vector3 currentAngularVelocity = this.transform.InverseTransformDirection(this.Rigidbody.angularVelocity);
            float torque;
            if (!this.DeathController.IsDead)
            {

                // The error between the target roll rate and the current roll rate (converted from
                // rad/s), as a fraction of MaxRollSpeed. For example, RollAmount 0.5 with no
                // current roll gives 45 / 90 = 0.5, or 2500 torque at BaseSpeed.
                torque = (RollAmount * MaxRollSpeed - (currentAngularVelocity.z * 180) / ((float)Math.PI)) / MaxRollSpeed;

                torque = Mathf.Clamp(torque, -1, 1);

                torque *= speed * speed * MaxRollTorque;
            }
            else
            {
                // When dead, the torque is a constant spin that grows linearly with speed and
                // ignores both the input and the current roll rate.
                torque = speed * MaxRollTorque * 3;
            }

            return (direction * torque);
        }
    }

    private void UpdateAerodynamics()
    {
        Vector3 liftForce = this.LiftForce;
        Vector3 dragForce = this.DragForce;
        Vector3 dragTorque = this.DragTorque;
        Vector3 rollTorque = this.RollTorque;

        Rigidbody.AddForce(liftForce + dragForce);
        Rigidbody.AddTorque(dragTorque);
        Rigidbody.AddTorque(rollTorque);

        Vector3 lAngularVelocity = transform.InverseTransformDirection(Rigidbody.angularVelocity);

        IPlaneController planeController = this.PlaneController;
        float speed01 = Mathf.Clamp((planeController.Speed) / planeController.BaseSpeed, 0, 1);
		// Damping applied as a velocity change, removing 5% of the local roll rate and 3% of the
		// local pitch rate each step, scaled by speed squared clamped to 0..1.
		Rigidbody.AddTorque(((-transform.forward * lAngularVelocity.z * 0.05f) + (-transform.right * lAngularVelocity.x * 0.03f)) * speed01 * speed01, ForceMode.VelocityChange); 
    }

    private void FixedUpdate()
    {
        this.UpdateAerodynamics();
    }

    void IDeathListener.OnDeath()
    {
        // Written through the private setters, which skip the death check that SetPitch and the
        // other public setters apply.
        this.PitchAmount = -0.2f;
        this.RollAmount = 1f;
        this.YawAmount = 0;
        this.Brake = 0;
    }

    void IImmobilizeListener.OnImmobilized(bool value)
    {
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
