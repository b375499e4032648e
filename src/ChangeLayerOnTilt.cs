/*
 * Once the object's up axis tilts more than MinAngle degrees from world up, calls DoChangeLayer a
 * single time and disables itself; the check runs in FixedUpdate under SuperSpeed and in Update
 * otherwise.
 */
using UnityEngine;

public class ChangeLayerOnTilt : ChangeLayerBase
{
    public bool AlreadyChanged = false;
    public float MinAngle = 70;

    bool UseFixedUpdate
    {
        get
        {
            return GameSpeedManager.Instance.SuperSpeed;
        }
    }

    void UpdateChangeLayer()
    {
        // check layer
        float angle = Vector3.Angle(Vector3.up, gameObject.transform.up);
        // Vector3.Angle ranges from 0 to 180, so an object lying on its side (90) passes the
        // default 70.
        if (angle > MinAngle && !AlreadyChanged)
        {
            AlreadyChanged = true;
            DoChangeLayer();
            enabled = false;
        }
    }

    void FixedUpdate ()
    {
        if (UseFixedUpdate)
        {
            UpdateChangeLayer();
        }
    }

    void Update ()
    {
        if (!UseFixedUpdate)
        {
            UpdateChangeLayer();
        }
    }
}
