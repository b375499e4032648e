/*
 * Contract for a camera perspective with position and rotation, enter and exit hooks, updates from
 * position, rotation and zoom deltas, and a reset.
 */
using UnityEngine;

public interface ICameraPerspective {

    Vector3 Position { get; }

    Quaternion Rotation { get; }

    void EnterPerspective();

    void ExitPerspective();

    void UpdatePerspective(Vector3 positionDelta, Vector2 rotationDelta, float zoomDelta);

    void Reset();
}
