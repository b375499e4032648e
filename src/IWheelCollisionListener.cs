/*
 * A callback that takes the vehicle whose wheels hit this object.
 */
using UnityEngine;

public interface IWheelCollisionListener
{
    void OnWheelCollision(GameObject vehicle);
}
