/*
 * Contract for vertical cannon turning: angle within min and max limits, turn speed, the angle for
 * a direction, and a turn input.
 */
using UnityEngine;

public interface ICannonVerticalTurnController
{
    float CannonVerticalAngle { get; }

    float CannonMinAngle { get; }

    float CannonMaxAngle { get; }

    float TurnSpeed { get; }

    float GetCannonVerticalAngle(Vector3 direction);

    void SetCannonVerticalTurn(float turn);
}
