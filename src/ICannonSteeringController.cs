/*
 * Contract steering a cannon by constant turn rates or by target direction, local direction,
 * vertical angle, distance or position, with fire mode, readiness and direction state, and
 * visibility tests for a point or an object.
 */
using UnityEngine;

public interface ICannonSteeringController
{
    bool CannonReady { get; }

    Vector3 CannonDirection { get; }

    Vector3 LocalCannonDirection { get; }

    float CannonVerticalAngle { get; }

    void SetFireMode(FireMode mode);

    void SetConstantTurn(float turn);

    void SetTargetDirection(Vector3 direction);

    void SetLocalTargetDirection(Vector3 direction);

    void SetConstantVerticalTurn(float turn);

    void SetTargetVerticalAngle(float angle);

    void SetTargetDistance(float distance);

    void SetTargetPosition(Vector3 position);

    bool IsTargetVisible(Vector3 position);

    bool IsTargetVisible(GameObject target);
}
