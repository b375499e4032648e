/*
 * Contract for horizontal cannon turning: direction and angle within min and max limits, turn
 * speed, the angle for a direction, and a turn input.
 */
using UnityEngine;

public interface ICannonTurnController
{
    Vector3 CannonDirection { get; }

    float CannonAngle { get; }

    float CannonMinAngle { get; }

    float CannonMaxAngle { get; }

    float TurnSpeed { get; }

    float GetCannonAngle(Vector3 direction);

    void SetCannonTurn(float turn);
}
