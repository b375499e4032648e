/*
 * Spins the rigidbody with Torque once at start and with UpdateTorque every physics step, both
 * given in local axes and converted to world axes. Awake fills the Rigidbody field.
 */
using UnityEngine;

public class TorqueOnStart : MonoBehaviour {
    public Vector3 Torque;
    public Vector3 UpdateTorque;

    [ComponentReference]
    Rigidbody Rigidbody;

    void Start() {
        var localTorque = transform.TransformDirection(Torque);
        Rigidbody.AddTorque(localTorque);
    }

    void FixedUpdate() {
        var localTorque = transform.TransformDirection(UpdateTorque);
        Rigidbody.AddTorque(localTorque);
    }

    // Use this for initialization
    void Awake() {
        ComponentReference.Init(this);
    }
}
