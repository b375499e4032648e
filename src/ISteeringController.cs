using UnityEngine;

/// <summary>
/// Ground steering commands. Setting a position enters position mode (UseTargetPosition); setting a
/// speed, a constant turn or a direction leaves it.
/// </summary>
public interface ISteeringController
{
    bool UseTargetPosition { get; }

    Vector3 TargetPosition { get; }

    void SetTargetSpeed(float speed);

    void SetConstantTurn(float turn);

    void SetTargetPosition(Vector3 position);

    void SetTargetDirection(Vector3 direction);
}
