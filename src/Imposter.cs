using UnityEngine;

/// <summary>
/// Marks an asset drawn as an imposter in the distance; AssetManager strips it from instantiated assets.
/// </summary>
public class Imposter : MonoBehaviour
{
}
