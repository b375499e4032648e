/*
 * At start, releases each listed wheel's brake and gives it a motor torque of 1.
 */
using UnityEngine;

public class FreeWheelController : MonoBehaviour {
    public WheelCollider[] Wheels;

    private void StartWheels() {
        foreach (WheelCollider wheel in Wheels) {
            wheel.brakeTorque = 0;
            wheel.motorTorque = 1;
        }
    }

    private void Start() {
        StartWheels();
    }
}
