using UnityEngine;

/// <summary>
/// One tree prototype remap of TerrainTreeReplacer: trees of the Source prefab become Dest.
/// </summary>
[System.Serializable]
public class TreeReplacement
{
    public GameObject Source;
    public GameObject Dest;
}
