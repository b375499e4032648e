using UnityEngine;

/// <summary>
/// Flight state of a plane: altitude above the ground, speeds (Speed in km/h) and the cruise values.
/// </summary>
public interface IPlaneController
{
	float Altitude { get; }

	float BaseSpeed { get; }

	float Speed { get; }

	Vector3 Velocity { get; }

	float CruiseAltitude { get; }

	float CruiseSpeed { get; }
}
