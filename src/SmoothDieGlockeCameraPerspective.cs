/*
 * Feeds the smoothing base class the movement controller's position, and its rotation composed
 * after RelativeTo's rotation; it always reports a current pose.
 */
using System;
using UnityEngine;

[Serializable]
public class SmoothDieGlockeCameraPerspective : SmoothCameraPerspectiveBase
{
    public Transform RelativeTo;
    public ForceMovementController MovementController;

    protected override bool HasCurrent { get { return true; } }
    protected override Vector3 CurrentPosition { get { return MovementController.Position; } }
    protected override Quaternion CurrentRotation { get { return RelativeTo.rotation * MovementController.Rotation; } }
}
