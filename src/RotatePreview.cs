/*
 * Spins the object by Speed degrees per second about Axis, in world space, because the step
 * rotation is applied before the current one.
 */
using UnityEngine;

public class RotatePreview : MonoBehaviour
{
    public Vector3 Axis = Vector3.up;
    public float Speed = 10f;

    void UpdateRotate()
    {
        this.gameObject.transform.rotation = Quaternion.AngleAxis(Speed * Time.deltaTime, Axis) * this.gameObject.transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateRotate();
    }
}
