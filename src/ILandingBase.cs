using UnityEngine;

/// <summary>
/// A landing pad that one unit at a time reserves, lands on and frees up.
/// </summary>
public interface ILandingBase
{
	Vector3 LandPosition { get; }

	Vector3 LandDirection { get; }

	Vector3 TakeOffPosition { get; }

	bool Occupied { get; }

	GameObject OccupyingTarget { get; }

	bool BaseAlive { get; }

	bool IsLanded(GameObject unit);

	bool CanReserve(GameObject unit, GameTeam team);

	void Reserve(GameObject unit, GameTeam team);

	void FreeUp(GameObject unit, GameTeam team);
}
