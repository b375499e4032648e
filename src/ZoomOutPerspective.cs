/*
 * Camera perspective that moves straight back from a start pose at a constant speed and ignores
 * all input. SetPerspective sets the pose and the clock; Reset restarts only the clock.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class ZoomOutPerspective : ICameraPerspective
{
    public Vector3 StartPosition;
    public Quaternion StartRotation;
    public float OffsetAmount;
    public float StartTime = -1;
    public float _ZoomSpeed = 3;
    public bool UseVerticalCorrection = true;
    public float _VerticalCorrection = -0.2f;

    public Quaternion Rotation
    {
        get
        {
            Vector3 forward = StartRotation * Vector3.forward;
            if (UseVerticalCorrection)
            {
                // Forces the view to tilt down by at least a minimum: a level forward of (0,0,1)
                // becomes (0,-0.2,1) before normalising, which is about 11 degrees down.
                forward.y = Mathf.Min(forward.y, _VerticalCorrection);
                forward.Normalize();
            }
            Vector3 right = Vector3.Cross(forward, Vector3.up);
            // Up is forward turned 90 degrees about the horizontal right axis, which keeps the
            // camera free of roll.
            Vector3 up = Quaternion.AngleAxis(90, right) * forward;
            return Quaternion.LookRotation(forward, up);
        }
    }

    /// <summary>
    /// The offset along forward is OffsetAmount minus speed times elapsed time; with a speed of 3
    /// and an offset of 0, the camera is 6 units behind the start after 2 s.
    /// </summary>
    Vector3 ICameraPerspective.Position { get { return StartPosition + Rotation * Vector3.forward * (-_ZoomSpeed * (Time.time - StartTime) + OffsetAmount); } }

    public void Reset()
    {
        StartTime = Time.time;
    }

    public void EnterPerspective() { }
    public void ExitPerspective() { }
    public void UpdatePerspective(Vector3 positionDelta, Vector2 rotationDelta, float zoomDelta) { }

    public void SetPerspective(Vector3 position, Quaternion rotation)
    {
        StartPosition = position;
        StartRotation = rotation;
        StartTime = Time.time;
    }
}
