/*
 * Contract exposing aerodynamic state: angle of attack against stall, safe, neutral and zero-lift
 * angles, lift, drag and drag torque as magnitudes and vectors, and the forward, lift, roll, yaw
 * and pitch directions.
 */
using UnityEngine;

public interface IAeroController
{
    float AngleOfAttack { get; }

    float MaxStallAngle { get; }

    float NeutralAngle { get; }

    float ZeroLiftAngle { get; }

    float MinStallAngle { get; }

    float MinSafeAngle { get; }

    float MaxSafeAngle { get; }

    float LiftAmount { get; }

    Vector3 LiftForce { get; }

    float DragAmount { get; }

    Vector3 DragForce { get; }

    float DragTorqueAmount { get; }

    Vector3 DragTorque { get; }

    Vector3 LiftDirection { get; }

    Vector3 ForwardDirection { get; }

    Vector3 RollDirection { get; }

    Vector3 YawDirection { get; }

    Vector3 PitchDirection { get; }
}
