/*
 * A callback that takes a newly spawned object, without any map entry.
 */
using UnityEngine;

public interface ISpawnExtension
{
	void OnNewSpawn(GameObject spawn);
}
