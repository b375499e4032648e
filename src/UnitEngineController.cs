/*
 * Simulates engine RPM and drives the left and right wheel groups of a tracked vehicle through the
 * gearbox's per-side ratios. Each physics step, DoUpdate smooths each side's wheel RPM, updates
 * engine RPM unless the vehicle is dead or immobilized, then sets motor torque on every grounded
 * wheel. Drive torque comes from how far engine RPM leads the geared track speed. Engine braking
 * comes from tracks spinning faster than the engine allows. Both are split per side and then per
 * wheel by the load on each wheel.
 */
using System.Linq;
using UnityEngine;

public class UnitEngineController : MonoBehaviour, IEngineController, IDeathListener, IImmobilizeListener, IThrottleController
{
    public float _MinEngineRPM = 800f;
    public float _MaxEngineRPM = 3000f;
    public float _EngineRPM = 0f;
    public float MaxEngineTorque = 2000f;

    public WheelCollider[] LeftWheels;
    public WheelCollider[] RightWheels;

    public float WheelRPMInterval = 0.1f;

    [ComponentReference]
    IGearboxController GearboxController;

    float AvgLeftTrackRPM;
    float AvgRightTrackRPM;
    public float TransmissionLooseness = 200f;
    public float _Throttle = 0f;
    public float MaxEngineBrake = 10f;

    public float MaxEngineAccelerationPerSecond = 500f;

    [ComponentReference]
    IDeathController DeathController;

    [ComponentReference]
    IImmobilizable Immobilizable;

    public bool IsEngineOn { get { return true; } }

    public void SetEngineOn(bool value)
    {
    }

    /// <summary>
    /// Always true, so DoUpdate runs from FixedUpdate and TimeDelta is the fixed step.
    /// </summary>
    bool UseFixedUpdate => true;

    float TimeDelta
    {
        get { return UseFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; }
    }

    public float MinEngineRPM { get { return _MinEngineRPM; } }
    public float MaxEngineRPM { get { return _MaxEngineRPM; } }
    public float EngineRPM { get { return _EngineRPM; } set { _EngineRPM = value; } }

    float GetTrackRPM(WheelCollider[] wheels)
    {
        var total = 0f;
        var count = 0;

        foreach (var wheel in wheels)
        {
            if (wheel.isGrounded)
            {
                total += (float)wheel.rpm;
                count++;
            }
        }

        // With no grounded wheel the result is 0, not a division by zero.
        if (count == 0) count = 1;

        return total / count;
    }

    public void UpdateWheelRPM()
    {
        var left = LeftTrackRPM;
        var right = RightTrackRPM;

        // Exponential smoothing: dt 0.02 and interval 0.1 move each average 20% toward the current
        // reading per step.
        var lerp = TimeDelta / WheelRPMInterval;

        AvgLeftTrackRPM = AvgLeftTrackRPM * (1 - lerp) + left * lerp;
        AvgRightTrackRPM = AvgRightTrackRPM * (1 - lerp) + right * lerp;
    }

    float AvgTrackRPM
    {
        get
        {
            var gbox = GearboxController;

            var left = gbox.GetLeftTransmissionForIndex(gbox.CurrentGearIndex, gbox.CurrentTurnIndex);
            var right = gbox.GetRightTransmissionForIndex(gbox.CurrentGearIndex, gbox.CurrentTurnIndex);

            // When both side ratios are near zero, the two sides are weighted equally.
            if (Mathf.Abs(left) + Mathf.Abs(right) < 0.01f)
            {
                left = 1f;
                right = 1f;
            }

            // Ratio-weighted blend of the smoothed sides, divided by the summed magnitudes.
            // Mathf.Sign returns 1 at zero, so for ratios 1 and -1 with sides at 100 and -100 the
            // result is (100+100)/2 = 100.
            return ((AvgLeftTrackRPM * left + AvgRightTrackRPM * right) / (Mathf.Abs(left) + Mathf.Abs(right))) * Mathf.Sign(left + right);
        }
    }

    float LeftTrackRPM
    {
        get { return GetTrackRPM(LeftWheels); }
    }

    float RightTrackRPM
    {
        get { return GetTrackRPM(RightWheels); }
    }

    public float TrackRPM
    {
        get
        {
            var gbox = GearboxController;

            // Uses the raw per-side readings, not the smoothed ones.
            return LeftTrackRPM * gbox.GetLeftTransmissionForIndex(gbox.CurrentGearIndex, gbox.CurrentTurnIndex) 
                + RightTrackRPM * gbox.GetRightTransmissionForIndex(gbox.CurrentGearIndex, gbox.CurrentTurnIndex);
        }
    }

    public float GetEngineTorque(int gearIndex)
    {
        var gbox = GearboxController;

        var gearRpm = AvgTrackRPM * gbox.GetTransmissionForIndex(gearIndex);

        // Torque ramps with engine RPM's lead over the geared track RPM, clamped to 0..1. A lead
        // of 100 over looseness 200 gives 0.5, so clutch 1 and throttle 1 yield 1000 of 2000. No
        // lead means no torque.
        var ret = Mathf.Min(1f, Mathf.Max(0, (EngineRPM - gearRpm) / TransmissionLooseness)) * gbox.Clutch * MaxEngineTorque * Throttle;

        return ret;
    }

    public float EngineTorque
    {
        get { return GetEngineTorque(GearboxController.CurrentGearIndex); }
    }

    public float GetEngineBrake(int gearIndex)
    {
        if (gearIndex == 0) return 0f;

        var gbox = GearboxController;

        var trackRPM = AvgTrackRPM;

        // Braking starts once the tracks exceed the engine-implied track speed by 10%. With ratio
        // 10 and 1000 RPM the target is 110 and the range is 300, so tracks at 125 give half brake
        // and at 140 full brake.
        var engineTarget = EngineRPM / gbox.GetTransmissionForIndex(gearIndex) * 1.1f;
        var engineRange = MaxEngineRPM / gbox.GetTransmissionForIndex(gearIndex);

        return Mathf.Min(1f, Mathf.Max(0, (trackRPM - engineTarget) / engineRange * 10f)) * gbox.Clutch * MaxEngineBrake;
    }

    public float EngineBrake
    {
        get { return GetEngineBrake(GearboxController.CurrentGearIndex); }
    }

    public float LeftTrackEngineBrake
    {
        get
        {
            var gbox = GearboxController;

            return EngineBrake * gbox.GetLeftTransmissionForIndex(gbox.CurrentGearIndex, gbox.CurrentTurnIndex);
        }
    }

    public float RightTrackEngineBrake
    {
        get
        {
            var gbox = GearboxController;

            return EngineBrake * gbox.GetRightTransmissionForIndex(gbox.CurrentGearIndex, gbox.CurrentTurnIndex);
        }
    }

    public float GearTorque
    {
        get
        {
            var gbox = GearboxController;

            return EngineTorque * gbox.GetTransmissionForIndex(gbox.CurrentGearIndex);
        }
    }

    public float LeftTrackTorque
    {
        get
        {
            var gbox = GearboxController;

            return EngineTorque * gbox.GetLeftTransmissionForIndex(gbox.CurrentGearIndex, gbox.CurrentTurnIndex);
        }
    }

    public float RightTrackTorque
    {
        get
        {
            var gbox = GearboxController;

            return EngineTorque * gbox.GetRightTransmissionForIndex(gbox.CurrentGearIndex, gbox.CurrentTurnIndex);
        }
    }

    public float Throttle
    {
        get { return _Throttle; }
        private set { _Throttle = value; }
    }

    public void SetThrottle(float throttle)
    {
        if (IsDead || IsImmobilized) return;

        Throttle = throttle;
    }

    void UpdateEngineRPM()
    {
        var gbox = GearboxController;

        // While disengaged, the engine revs freely from at least MinEngineRPM in proportion to
        // throttle. Otherwise it sags at 40% of the maximum rate.
        if (!gbox.IsClutchUp || (gbox.CurrentGearIndex == 0 && !gbox.IsInPlace))
        {
            EngineRPM = Mathf.Max(MinEngineRPM, EngineRPM) + Throttle * MaxEngineAccelerationPerSecond * TimeDelta;
        }
        else
        {
            EngineRPM = EngineRPM - 0.4f * MaxEngineAccelerationPerSecond * TimeDelta;
        }

        if (gbox.CurrentGearIndex != 0)
        {
            var gear = gbox.GetTransmissionForIndex(gbox.CurrentGearIndex);
            var engineTarget = AvgTrackRPM * gear;

            // Pulls RPM toward the geared track speed, keeping its sign. Ratio 10, clutch 1 and dt
            // 0.02 give 0.2, capped at a 10% blend per step.
            var protect = Mathf.Min(0.1f, 100f / Mathf.Abs(gear) * gbox.Clutch * TimeDelta);

            EngineRPM = protect * Mathf.Sign(EngineRPM) * Mathf.Abs(engineTarget) + (1 - protect) * EngineRPM;
        }

        // Clamping last keeps RPM within range after both adjustments.
        EngineRPM = Mathf.Max(MinEngineRPM, EngineRPM);
        EngineRPM = Mathf.Min(EngineRPM, MaxEngineRPM);
    }

    void UpdateWheelTorque()
    {
        var leftTrackTorque = LeftTrackTorque;
        var rightTrackTorque = RightTrackTorque;

        var leftTrackBrake = LeftTrackEngineBrake;
        var rightTrackBrake = RightTrackEngineBrake;

        var totalLeftMass = 0f;

        foreach (var wheel in LeftWheels)
        {
            if (wheel.isGrounded)
                totalLeftMass += wheel.sprungMass;
        }

        foreach (var wheel in LeftWheels)
        {
            if (wheel.isGrounded)
                wheel.motorTorque = (leftTrackTorque - leftTrackBrake) * wheel.sprungMass / totalLeftMass;
            else
                wheel.motorTorque = 0f;
        }

        var totalRightMass = 0f;

        foreach (var wheel in RightWheels)
        {
            if (wheel.isGrounded)
                totalRightMass += wheel.sprungMass;
        }

        foreach (var wheel in RightWheels)
        {
            if (wheel.isGrounded)
                wheel.motorTorque = (rightTrackTorque - rightTrackBrake) * wheel.sprungMass / totalRightMass;
            else
                wheel.motorTorque = 0f;
        }
    }

    public void OnDeath()
    {
        Throttle = 0f;
    }

    public void OnImmobilized(bool value)
    {
        if (value)
        {
            Throttle = 0f;
            // RPM stays at 0, below the minimum, because UpdateEngineRPM is skipped while
            // immobilized.
            EngineRPM = 0f;
        }
    }

    bool IsDead { get { return DeathController.IsDead; } }
    bool IsImmobilized { get { return Immobilizable != null && Immobilizable.IsImmobilized; } }

    void DoUpdate()
    {
        UpdateWheelRPM();

        if (!IsImmobilized && !IsDead)
        {
            // Wheel smoothing and torque keep running, so a dead or immobilized vehicle still gets
            // engine braking through its wheels.
            UpdateEngineRPM();
        }

        UpdateWheelTorque();
    }

    void FixedUpdate()
    {
        if (UseFixedUpdate)
        {
            DoUpdate();
        }
    }

    void Update()
    {
        if (!UseFixedUpdate)
        {
            DoUpdate();
        }
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
