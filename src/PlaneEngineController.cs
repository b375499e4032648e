/*
 * Simulates the plane's engine on each fixed step. RPM climbs with throttle and sinks back, and
 * thrust proportional to the RPM ratio and throttle pushes the rigidbody at ThrustPoint. Fuel is
 * consumed on every step. Throttle is accepted only while the engine is on and the plane is
 * neither dead nor immobilized. Switching the engine off, immobilization and death all zero the
 * throttle.
 */
using UnityEngine;

public class PlaneEngineController : MonoBehaviour, IEngineController, IImmobilizeListener, IDeathListener, IThrottleController
{
	public float BreakDownFrequency = 0.1f;

	public float _MinEngineRPM = 800;
	public float _MaxEngineRPM = 2600;

	public float MaxEngineAccelerationPerSecond = 500;
	public float MaxEngineThrust = 1000;

	public bool _IsEngineOn = false;
	public float _EngineRPM = 0;

	public float _Throttle;

	public Vector3 ThrustPoint;
	public Vector3 ThrustDirection;

	[ComponentReference]
	IDeathController DeathController;
	[ComponentReference]
	IImmobilizable Immobilizable;
	[ComponentReference]
	IFuelController FuelController;
	[ComponentReference]
	Rigidbody Rigidbody;

	public bool IsEngineOn { get { return _IsEngineOn; } private set { _IsEngineOn = value; } }
	public float MinEngineRPM { get { return _MinEngineRPM; } }
	public float MaxEngineRPM { get { return _MaxEngineRPM; } }
	public float EngineRPM { get { return _EngineRPM; } private set { _EngineRPM = value; } }
	public float Throttle { get { return _Throttle; } private set { _Throttle = value; } }

	public void SetThrottle(float throttle)
	{
		if (this.IsDead || this.IsImmobilized)
			return;

		// Throttle input is ignored while the engine is off.
		if (this.IsEngineOn)
			this.Throttle = throttle;
	}

	bool IsDead { get { return this.DeathController.IsDead; } }
	bool IsImmobilized
	{
		get
		{
			IImmobilizable td = this.Immobilizable;
			if (td != null)
			{
				return td.IsImmobilized;
			}
			else
			{
				return false;
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		Vector3 pointWorldSpace = this.gameObject.transform.TransformPoint(ThrustPoint);
		Vector3 directionWorldSpace = this.gameObject.transform.TransformDirection(ThrustDirection) * 2.5f;
		DebugExtension.DrawArrow(pointWorldSpace, directionWorldSpace);
	}

	void UpdateEngineRPM()
	{
		if (this.IsEngineOn)
		{
			// The net change per second is (1.4 × throttle − 0.4) ×
			// MaxEngineAccelerationPerSecond. With 500, full throttle adds 500/s, zero throttle
			// loses 200/s, and RPM holds steady near throttle 0.286.
			EngineRPM += (1.4f * Throttle) * MaxEngineAccelerationPerSecond * Time.fixedDeltaTime;
			EngineRPM -= (0.4f) * MaxEngineAccelerationPerSecond * Time.fixedDeltaTime;

			// A running engine never idles below MinEngineRPM.
			EngineRPM = Mathf.Max(MinEngineRPM, EngineRPM);
		}
		else
		{
			// With the engine off, RPM decays by 3 × dt per step, which is 6% per 0.02 s step,
			// shrinking toward 0.
			EngineRPM *= Mathf.Max((1 - 3 * Time.fixedDeltaTime), 0);
		}

		EngineRPM = Mathf.Min(EngineRPM, MaxEngineRPM);
	}

	float Thrust
	{
		get
		{
			// For example, 1300 of 2600 RPM with MaxEngineThrust 1000 and throttle 0.5 gives 250.
			// An empty tank gives 0.
			float thrust = EngineRPM / MaxEngineRPM * MaxEngineThrust * Throttle;

			IFuelController fc = FuelController;
			if (fc != null)
				thrust *= fc.HasFuel ? 1 : 0;

			return thrust;
		}
	}

	public void SetEngineOn(bool value)
	{
		// A dead plane's engine state is frozen, so it cannot be switched on or off.
		if (DeathController.IsDead)
			return;

		IsEngineOn = value;
		if (!value)
		{
			Throttle = 0;
		}
	}
	
	void UpdateThrust()
	{
		Vector3 direction = this.gameObject.transform.TransformDirection(ThrustDirection) * Thrust;
		Rigidbody.AddForceAtPosition(direction, this.gameObject.transform.TransformPoint(ThrustPoint));
	}

	void DoUpdate()
	{
		UpdateEngineRPM();
		UpdateThrust();
		if (FuelController != null)
			FuelController.UseFuel(true);
	}

	void FixedUpdate()
	{
		DoUpdate();
	}

	#region IImmobilizeListener implementation

	void IImmobilizeListener.OnImmobilized(bool value)
	{
		if (value)
			Throttle = 0;
	}
	
	#endregion
	
	#region IDeathListener implementation
	
	void IDeathListener.OnDeath()
	{
		Throttle = 0;
	}
	
	#endregion

	void Awake()
	{
		ComponentReference.Init(this);
	}
}
