/*
 * A serializable waypoint value holding a position, a radius and two flags, pass-through and
 * absolute altitude, which the constructor sets together.
 */
using UnityEngine;

[System.Serializable]
public struct WayPoint
{
	public Vector3 Position;
	public float Radius;
	public bool IsPassThrough;
	public bool AbsoluteAltitude;

	public WayPoint(Vector3 position, float radius, bool isPassThrough, bool absoluteAltitude)
	{
		this.Position = position;
		this.Radius = radius;
		this.IsPassThrough = isPassThrough;
		this.AbsoluteAltitude = absoluteAltitude;

	}
}
