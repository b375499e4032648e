using UnityEngine;

/// <summary>
/// The unit prefab a team spawns (TeamUnitSpawner).
/// </summary>
[System.Serializable]
public class TeamPrefab
{
    public GameTeam Team;
    public GameObject UnitPrefab;
}
