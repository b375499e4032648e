/*
 * Target positions take optional flags for pass-through, arrival direction and absolute altitude.
 * Way points are set as an array, with WayPointIndex exposed beside them.
 */
using UnityEngine;

/// <summary>
/// Steers a plane toward positions, way points, directions, altitudes and speeds.
/// </summary>
public interface IPlaneSteeringController
{
	/// <summary>
	/// When no direction is passed, it defaults to Vector3.zero.
	/// </summary>
	void SetTargetPosition(Vector3 position, bool passThrough = true, Vector3 direction = default(Vector3), bool absoluteAltitude = false);

	void SetWayPoints(WayPoint[] wayPoints);

	int WayPointIndex { get; }

	void SetTargetDirection(Vector3 direction, bool safeMode = true);

	void SetTargetSpeed(float speed);

	void SetNoTargetSpeed();

	void SetConstantTurn(float turn);

	void SetTargetAltitude(float altitude, bool absoluteAltitude = false);

	void SetTargetRollAngle(float angle);

	void SetConstantPitch(float pitch);

	bool UseTargetPosition { get; }

	Vector3 TargetPosition { get; }
}
