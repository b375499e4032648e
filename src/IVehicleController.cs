using UnityEngine;

/// <summary>
/// Motion of a ground vehicle as steering and AI read it; speeds in km/h (signed), turn speeds in
/// degrees per second.
/// </summary>
public interface IVehicleController
{
    Vector3 Position { get; }

    Vector3 Direction { get; }

    Vector3 Velocity { get; }

    float Speed { get; }

    float TurnSpeed { get; }

    float MaxTurnSpeed { get; }

    float MaxSpeed { get; }

    float ReverseSpeed { get; }
}
