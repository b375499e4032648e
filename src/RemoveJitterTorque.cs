/*
 * Each physics step strips the rigidbody's angular velocity about JitterAxis, given in local
 * space, and leaves spin about perpendicular axes untouched.
 */
using UnityEngine;

public class RemoveJitterTorque : MonoBehaviour {


    public Vector3 JitterAxis = Vector3.forward;

    [ComponentReference]
    private Rigidbody Rigidbody;

    void UpdateJitter() {
        var angVel = Rigidbody.angularVelocity;
        var axis = transform.TransformDirection(JitterAxis);
        angVel -= Vector3.Dot(angVel, axis) * axis;
        Rigidbody.angularVelocity = angVel;
    }

    void FixedUpdate() {
        UpdateJitter();
    }

    void Awake() {
        ComponentReference.Init(this);
        // Unit length makes the projection in UpdateJitter remove exactly the component along the
        // axis.
        JitterAxis.Normalize();
    }

}
