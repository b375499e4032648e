/*
 * Presents the rigidbody's motion as a smoothed velocity, a signed forward speed, a signed turn
 * rate and a flattened heading. The velocity is eased toward Rigidbody.velocity in FixedUpdate
 * under SuperSpeed and in Update otherwise.
 */
using System;
using UnityEngine;
using Object = System.Object;

public class UnitVehicleController : MonoBehaviour, IVehicleController
{
	[ComponentReference] private Rigidbody Rigidbody;

    public Vector3 _Velocity = new Vector3(0, 0, 0);
    public float _MaxSpeed = 45.0f;
    public float _MaxTurnSpeed = 60.0f;
    public float __ReverseSpeed = 20.0f;
    
// Settings

	public float VelocityInterval = 1.0f;

// Properties

	private bool UseFixedUpdate
	{
		get { return GameSpeedManager.Instance.SuperSpeed; }
	}

	private float TimeDelta
	{
		get { return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; }
	}

	public Vector3 Velocity { get { return _Velocity; } private set { _Velocity = value; } }

	public Vector3 Position
	{
		get { return gameObject.transform.position; }
	}

	public Vector3 Direction
	{
		get
		{
			var direction = gameObject.transform.forward;
			direction.y = 0.0f;
			direction.Normalize();

			return direction;
		}
	}

	public float TurnSpeed
	{
		get
		{
			// Radians per second to signed degrees per second, with the sign taken from yaw; (0,
			// -0.5, 0) gives about -28.6.
			var ret = Rigidbody.angularVelocity.magnitude / 3.1415926535f * 180.0f;
			if (Rigidbody.angularVelocity.y < 0.0f)
			{
				ret *= -1.0f;
			}
			return ret;
		}
	}

	public float ReverseSpeed { get { return __ReverseSpeed; } }
	public float Speed
	{
		// 3.6 converts m/s to km/h, so 10 gives 36; the value is negative when rolling backward.
		get { return Vector3.Dot(Velocity, Rigidbody.transform.forward) * 3.6f; }
	}

	public float MaxSpeed { get { return _MaxSpeed; } }
	public float MaxTurnSpeed { get { return _MaxTurnSpeed; } }

// Methods

	public void UpdateVelocity()
	{
		var newVelocity = Rigidbody.velocity;
		// With VelocityInterval 1 and a 0.02 s step, each call moves 2% of the way toward the
		// rigidbody's velocity; a longer step snaps to it.
		var lerpValue = Mathf.Min(1.0f, TimeDelta / VelocityInterval);
		Velocity = Velocity * (1.0f - lerpValue) + newVelocity * lerpValue;
	}

	void FixedUpdate()
	{
		if (UseFixedUpdate)
		{
			UpdateVelocity();
		}
	}

	void Update()
	{
		if (!UseFixedUpdate)
		{
			UpdateVelocity();
		}
	}

	void Awake()
	{
		ComponentReference.Init(this);
	}
}
