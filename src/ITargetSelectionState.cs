using UnityEngine;

/// <summary>
/// A state that holds the current target of a unit for the states that steer, aim and fire.
/// </summary>
public interface ITargetSelectionState
{
	GameObject GetCurrentTarget();

	Vector3? GetCurrentTargetPosition();

	float? GetCurrentTargetDistance();
}
