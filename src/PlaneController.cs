/*
 * Tracks the plane's height above the ground and raises or lowers its wheels. On each tick, either
 * a frame or a fixed step depending on super speed, UpdateAltitude raycasts down from
 * AltitudeAnchor at most once per AltitudeInterval seconds to sample ground height. It then eases
 * CurrentBaseAltitude toward that sample. Altitude subtracts this base from world height, and
 * wheel listeners are told only when the protruded state flips.
 */
using UnityEngine;

public class PlaneController : MonoBehaviour, IPlaneController
{
	public float AltitudeInterval = 1.0f/10.0f;
	public float CurrentBaseAltitude;
	public float LastAltitudeTime = -1;
	public float LastBaseAltitude;
	public float _BaseSpeed = 80;
	public float _CruiseAltitude = 100;
	public float _CruiseSpeed = 150;
	public bool WheelsProtruded = true;
	public float MinWheelAltitude = 20;
	[ComponentReference]
	Rigidbody Rigidbody;
	public float MaxAltitude;
	public LayerMask LayerMask;
	bool Initialized;
	public Vector3 AltitudeAnchor;

	[ComponentReferenceList]
	IWheelProtrudedListener[] WheelsProtrudedListeners;

	/// <summary>
	/// In super speed the work moves to FixedUpdate, and DeltaTime follows the same choice so that
	/// the easing stays consistent.
	/// </summary>
	bool UseFixedUpdate { get { return GameSpeedManager.Instance.SuperSpeed; } }
	float DeltaTime { get { return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; } }

	public float Altitude
	{
		get
		{
			float longAltitude = this.transform.position.y;
			float shortAltitude = longAltitude - CurrentBaseAltitude;

			// Between 50 and 100 units above the base, the result blends linearly toward world y.
			// For example, with short 75 and long 100 the percentage is 0.5, giving 75 + 25 × 0.5
			// = 87.5. At 100 or more it equals world y. This only applies when the base is above
			// 0.
			if (shortAltitude > 50 && longAltitude > shortAltitude)
			{
				float deltaPercentage = Mathf.Clamp((shortAltitude - 50) / 50, 0, 1);
				shortAltitude += (longAltitude - shortAltitude) * deltaPercentage;
			}

			return shortAltitude;
		}
	}
	public float BaseSpeed { get { return _BaseSpeed; } }
	public float Speed { get { return this.Rigidbody.velocity.magnitude * 3.6f; } }
	public Vector3 Velocity { get { return this.Rigidbody.velocity; } }
	public float CruiseAltitude { get { return _CruiseAltitude; } }
	public float CruiseSpeed { get { return _CruiseSpeed; } }

	void UpdateAltitude()
	{
		if (Time.time >= LastAltitudeTime + AltitudeInterval)
		{
			Ray ray = new Ray(this.transform.TransformPoint(AltitudeAnchor), -Vector3.up);
			RaycastHit hitInfo;
			bool hit = Physics.Raycast(ray, out hitInfo, MaxAltitude, LayerMask, QueryTriggerInteraction.Ignore);
			// A miss within MaxAltitude treats the ground as height 0.
			float raycastHeight = 0;
			if (hit)
			{
				raycastHeight = hitInfo.point.y;
			}
			LastBaseAltitude = raycastHeight;
			LastAltitudeTime = Time.time;
		}

		// By default the base moves DeltaTime/2 of the way each tick, which is 1% per 0.02 s step.
		float lerpConstant = Mathf.Min(1, DeltaTime / 2);

		// When the ground rises under a plane flying below 50, easing speeds up. With a 0.02 s
		// step and a 0.1 s interval, the base moves 20% per tick.
		if (LastBaseAltitude > CurrentBaseAltitude && Altitude < 50)
		{
			lerpConstant = Mathf.Min(1, DeltaTime / AltitudeInterval);
		}
		// The first call snaps the base straight to the sample, so it does not ease up from 0.
		if (!Initialized)
		{
			Initialized = true;
			lerpConstant = 1;
		}

		CurrentBaseAltitude = lerpConstant * LastBaseAltitude + (1 - lerpConstant) * CurrentBaseAltitude;

		// Hysteresis keeps the wheels from flickering. With MinWheelAltitude 20, the wheels
		// retract above 24 and come out again below 20.
		bool newWheelsProtruded = WheelsProtruded ? Altitude < MinWheelAltitude * 1.2f : Altitude < MinWheelAltitude;
		if (WheelsProtruded != newWheelsProtruded)
		{
			WheelsProtruded = newWheelsProtruded;
			for (int i = 0; i < WheelsProtrudedListeners.Length; i++)
			{
				IWheelProtrudedListener protrudedListener = WheelsProtrudedListeners[i];
				protrudedListener.OnWheelProtruded(WheelsProtruded);
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		DebugExtension.DrawArrow(this.transform.TransformPoint(AltitudeAnchor), -Vector3.up);
	}

	void DoUpdate()
	{
		UpdateAltitude();
	}
	void Update()
	{
		if (!UseFixedUpdate)
		{
			DoUpdate();
		}
	}
	void FixedUpdate()
	{
		if (UseFixedUpdate)
		{
			DoUpdate();
		}
	}

	void Awake()
	{
		ComponentReference.Init(this);
	}
}
