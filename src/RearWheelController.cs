using UnityEngine;

public class RearWheelController : MonoBehaviour {
    public WheelCollider RearWheel;

    // Use this for initialization
    void Start() {
        // Turns the rear wheel fully sideways at start.
        RearWheel.steerAngle = 90;
    }
}
