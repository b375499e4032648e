/*
 * A timed pose (time, position, rotation) as the networking code writes and reads it: Time, then
 * Position, then Rotation (src/Unity/GeneratedNetworkCode.cs).
 */
using UnityEngine;

public struct TransformState
{
	public float Time;
	public Vector3 Position;
	public Quaternion Rotation;
}
