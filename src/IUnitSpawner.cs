/*
 * Spawns a unit and exposes the prefab that spawning is based on.
 */
using UnityEngine;

public interface IUnitSpawner
{
	GameObject SpawnUnit();

	GameObject SpawnPrefab { get; }
}
