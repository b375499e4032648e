/*
 * Contract for instantiating an asset at a position and rotation, optionally under a transform.
 */
using UnityEngine;

public interface IAssetSource
{
    GameObject AssetInstantiate(Vector3 position, Quaternion rotation, Transform transform);

    GameObject AssetInstantiate(Vector3 position, Quaternion rotation);
}
