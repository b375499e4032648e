/*
 * Turns the Brake factor into brake torque spread evenly over all wheel colliders each physics
 * step. Death or immobilization forces Brake to 1, and SetBrake is ignored while either holds.
 * Immobilizable may be absent.
 */
using UnityEngine;

public class UnitBrakeController : MonoBehaviour, IBrakeController, IDeathListener, IImmobilizeListener
{
    public WheelCollider[] LeftWheels;
    public WheelCollider[] RightWheels;

    public float MaxBrakeTorque = 10000f;

    public float _Brake = 0f;

    [ComponentReference]
    IDeathController DeathController;

    [ComponentReference]
    IImmobilizable Immobilizable;

    public float Brake { get { return _Brake; } private set { _Brake = value; } }

    bool IsDead { get { return DeathController.IsDead; } }
    bool IsImmobilized { get { return Immobilizable != null && Immobilizable.IsImmobilized; } }

    public void SetBrake(float brake)
    {
        if (IsDead || IsImmobilized) return;

        Brake = brake;
    }

    public float BrakeTorque { get { return MaxBrakeTorque * Brake; } }

    public void OnDeath()
    {
        Brake = 1f;
    }

    public void OnImmobilized(bool value)
    {
        // Becoming mobile again does not release the brake, which stays at 1 until the next
        // accepted SetBrake.
        if (value)
        {
            Brake = 1f;
        }
    }

    void UpdateWheelBrake()
    {
        var brake = BrakeTorque;
        var wheelCount = LeftWheels.Length + RightWheels.Length;

        foreach (var wheel in LeftWheels)
        {
            // Example: Brake 0.5, MaxBrakeTorque 10000 and 4 wheels give 1250 on each wheel.
            wheel.brakeTorque = brake / wheelCount;
        }

        foreach (var wheel in RightWheels)
        {
            wheel.brakeTorque = brake / wheelCount;
        }
    }

    void FixedUpdate()
    {
        UpdateWheelBrake();
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
