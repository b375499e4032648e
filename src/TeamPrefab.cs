using System;
using UnityEngine;

/// <summary>
/// The unit prefab a TeamUnitSpawner spawns for one team.
/// </summary>
[Serializable]
public class TeamPrefab
{
    public GameTeam Team;
    public GameObject UnitPrefab;
}
