using UnityEngine;

/// <summary>
/// The base a unit returns to for repair and take-off.
/// </summary>
public interface IRespawnBase
{
	GameObject BaseUnit { get; }

	Vector3 RespawnPosition { get; }

	Vector3 RespawnDirection { get; }

	bool BaseAlive { get; }

	void SetBaseUnit(GameObject unit);
}
