/*
 * Chooses and engages a gearbox gear from the vehicle's speed, its uphill pitch and the engine
 * RPM. SwitchGears runs once per frame, from FixedUpdate while SuperSpeed is on and from Update
 * otherwise. It forces neutral in in-place mode or at idle. Otherwise, with the clutch not up, it
 * calls FindAppropriateGearIndex only when the speed has left the current gear's band.
 * GetMinGearSpeed and GetMaxGearSpeed derive each band from the vehicle's top speed and the
 * transmission ratios.
 */
using UnityEngine;
using System;

public class UnitGearSwitchController : MonoBehaviour
{
	[ComponentReference] private IVehicleController VehicleController;
	[ComponentReference] private IEngineController EngineController;
	[ComponentReference] private IGearboxController GearboxController;
	[ComponentReference] private IRepairable Repairable;

// Settings
	public float MinSpeedRatio = 0.7f;
	/// <summary>
	/// A forward gear tops out at this fraction of its own scaled top speed and starts at
	/// MinSpeedRatio of the previous gear's. Keeping MinSpeedRatio lower makes neighbouring bands
	/// overlap, so one speed does not make the gearbox shift back and forth.
	/// </summary>
	public float MaxSpeedRatio = 0.9f;
	public float MinRPMRatio = 1.1f;
	public int _MaxRepairGearIndex = 3;

// Properties
	private bool UseFixedUpdate
	{
		get { return GameSpeedManager.Instance.SuperSpeed; }
	}

	/// <summary>
	/// Scales MaxSpeed by the top gear's transmission over a lower gear's. Forward gear g above 1
	/// starts at MinSpeedRatio of gear g-1's scaled speed: MaxSpeed 45, top-gear transmission 1 and
	/// gear-1 transmission 3 give gear 2 a minimum of 45*1/3*0.7 = 10.5. Gears 0 and 1 have no
	/// lower bound, and reverse gears use MaxSpeedRatio of their own scaled speed.
	/// </summary>
	private float GetMinGearSpeed(int gearIndex)
	{
		if (gearIndex == 0 || gearIndex == 1)
		{
			return float.NegativeInfinity;
		}

		var gb = GearboxController;
		var tran = gb.GetTransmissionForIndex(gb.MaxGearIndex);

		if (gearIndex < 0)
		{
			return VehicleController.MaxSpeed * tran / gb.GetTransmissionForIndex(gearIndex) * MaxSpeedRatio;
		}
		else
		{
			var nextGear = Math.Max(gearIndex - 1, 0);
			return VehicleController.MaxSpeed * tran / gb.GetTransmissionForIndex(nextGear) * MinSpeedRatio;
		}
	}

	/// <summary>
	/// Mirrors GetMinGearSpeed. A forward gear ends at MaxSpeedRatio of its own scaled speed, so
	/// gear 1 above ends at 13.5 and overlaps gear 2 from 10.5. A reverse gear uses the next gear
	/// toward zero, and gears 0 and -1 are unbounded.
	/// </summary>
	private float GetMaxGearSpeed(int gearIndex)
	{
		if (gearIndex == 0 || gearIndex == -1)
		{
			return float.PositiveInfinity;
		}

		var gb = GearboxController;
		var tran = gb.GetTransmissionForIndex(gb.MaxGearIndex);

		if (gearIndex < 0)
		{
			var nextGear = Math.Min(gearIndex + 1, 0);
			return VehicleController.MaxSpeed * tran / gb.GetTransmissionForIndex(nextGear) * MinSpeedRatio;
		}
		else
		{
			return VehicleController.MaxSpeed * tran / gb.GetTransmissionForIndex(gearIndex) * MaxSpeedRatio;
		}
	}

	private float VehicleAngle
	{
		get
		{
			var vehicleDir = transform.forward;
			vehicleDir.y = 0.0f;
			vehicleDir.Normalize();

			var angle = Vector3.Angle(transform.forward, vehicleDir);
			var normal = Vector3.Cross(transform.forward, vehicleDir);
			var cross = Vector3.Cross(vehicleDir, normal);
			if (cross.y < 0.0f)
			{
				angle *= -1.0f;
			}

			return angle;
		}
	}

	// Effective speed, takes hill collection into account
	private float EffectiveGearSpeed
	{
		get
		{
			var vehicle = VehicleController;
			var angle = Mathf.Max(0.0f, VehicleAngle);
			var reverse = vehicle.Speed < 0.0f;
			var speed = Mathf.Abs(vehicle.Speed);

			// Above 5 degrees of climb, the speed is scaled up by high but capped at low, which
			// falls as the slope steepens. At 15 degrees with MaxSpeed 45, low is about 8.2 and
			// high about 1.33, so a speed of 6 reads as 8 and anything faster reads as 8.2. On
			// flat ground or downhill the value is the speed capped at MaxSpeed.
			var low = VehicleController.MaxSpeed / (1.0f + Mathf.Max(0.0f, (angle - 5.0f) * 0.45f));
			var high = 1.0f + Mathf.Max(0.0f, angle - 5.0f) / 30.0f;
			var effSpeed = Mathf.Min(low, speed * high) * (reverse ? -1.0f : 1.0f);

			return effSpeed;
		}
	}

	private int FindAppropriateGearIndex()
	{
		var speed = EffectiveGearSpeed;
		var gb = GearboxController;
		var reverse = gb.IsReverse;

		if (Mathf.Abs(speed) > VehicleController.ReverseSpeed)
		{
			if (speed * (reverse ? -1.0f : 1.0f) < 0.0f)
			{
				return 0;
			}
		}

		// The index is negated in reverse. The scan takes the first gear whose band holds the
		// speed within 0.01; the last index accepts any speed above its minimum.
		for (var i = gb.MinGearIndex; i <= gb.MaxGearIndex; ++i)
		{
			var gearIndex = i * (reverse ? -1 : 1);

			if (gearIndex == 0)
			{
				continue;
			}

			if (speed + 0.01f >= GetMinGearSpeed(gearIndex))
			{
				if (speed - 0.01f <= GetMaxGearSpeed(gearIndex) || i == gb.MaxGearIndex)
				{
					var canGear = gearIndex;

					if (Repairable.IsRepaired)
					{
						canGear = Math.Max(-_MaxRepairGearIndex, Math.Min(_MaxRepairGearIndex, canGear));
					}

					return canGear;
				}
			}
		}

		throw new ArgumentException();
	}

	private void SwitchGears()
	{
		var gb = GearboxController;
		var engine = EngineController;
		var speed = EffectiveGearSpeed;

		// Neutral
		if (gb.IsInPlace || (EngineController.EngineRPM < EngineController.MinEngineRPM * MinRPMRatio && Mathf.Abs(speed) < 0.5f))
		{
			if (gb.CurrentGearIndex != 0)
			{
				gb.SwitchGear(0);
			}
		}

		// Can't switch if clutch is up
		else if(!gb.IsClutchUp)
		{
			var shouldSwitch = false;

			// Each direction re-evaluates when the gear has the wrong sign, when leaving neutral
			// with RPM above the threshold, or when the speed has crossed the current band toward
			// a gear that exists. && binds tighter than ||, so each line is one alternative.
			if (gb.IsReverse)
			{
				if (gb.CurrentGearIndex > 0)
				{
					shouldSwitch = true;
				}
				else if (gb.CurrentGearIndex == 0 && engine.EngineRPM > engine.MinEngineRPM * MinRPMRatio ||
				         speed <= GetMinGearSpeed(gb.CurrentGearIndex) && gb.CurrentGearIndex > -gb.MaxGearIndex)
				{
					shouldSwitch = true;
				}
				else if (speed >= GetMaxGearSpeed(gb.CurrentGearIndex) && gb.CurrentGearIndex < -1)
				{
					shouldSwitch = true;
				}
			}
			else
			{
				if (gb.CurrentGearIndex < 0)
				{
					shouldSwitch = true;
				}
				else if (gb.CurrentGearIndex == 0 && engine.EngineRPM > engine.MinEngineRPM * MinRPMRatio ||
				         speed >= GetMaxGearSpeed(gb.CurrentGearIndex) && gb.CurrentGearIndex < gb.MaxGearIndex)
				{
					shouldSwitch = true;
				}
				else if (speed <= GetMinGearSpeed(gb.CurrentGearIndex) && gb.CurrentGearIndex > 1)
				{
					shouldSwitch = true;
				}
			}

			if (shouldSwitch)
			{
				var newGear = FindAppropriateGearIndex();

				if (newGear != gb.CurrentGearIndex)
				{
					gb.SwitchGear(newGear);
				}
			}
		}
	}

	private void TestSpeedRanges()
	{
		var prev = 0.0f;
		var gb = GearboxController;

		for (var i = gb.MinGearIndex; i <= gb.MaxGearIndex; ++i)
		{
			if (i == 0)
			{
				continue;
			}

			var minSpeed = GetMinGearSpeed(i);
			var maxSpeed = GetMaxGearSpeed(i);

			prev = maxSpeed;
		}

		prev = 0.0f;
		for (var i = gb.MinGearIndex; i <= gb.MaxGearIndex; ++i)
		{
			if (i == 0)
			{
				continue;
			}

			var minSpeed = GetMinGearSpeed(-i);
			var maxSpeed = GetMaxGearSpeed(-i);

			prev = maxSpeed;
		}
	}

	void Start()
	{
		TestSpeedRanges();
	}

	void FixedUpdate()
	{
		if (UseFixedUpdate)
		{
			SwitchGears();
		}
	}

	void Update()
	{
		if (!UseFixedUpdate)
		{
			SwitchGears();
		}
	}

	void Awake()
	{
		ComponentReference.Init(this);
	}
}
