/*
 * Contract giving a camera's perspective, its starting zoom and its starting rotation.
 */
using UnityEngine;

public interface ICameraAnchor
{
    ICameraPerspective CameraPerspective { get; }

    float StartZoom { get; }

    Quaternion StartRotation { get; }

}
