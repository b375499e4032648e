/*
 * A callback that takes a newly spawned object together with the SpawnMap entry it came from.
 */
using UnityEngine;

public interface IMapSpawnExtension
{
	void OnNewSpawn(GameObject spawn, SpawnMap.Entry entry);
}
