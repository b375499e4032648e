/*
 * Contract for reading and setting a float brake value.
 */
using UnityEngine;

public interface IBrakeController
{
    float Brake { get; }

    void SetBrake(float brake);
}
