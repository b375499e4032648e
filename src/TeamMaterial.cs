using UnityEngine;

/// <summary>
/// The material shown for a team (TeamMaterialController).
/// </summary>
[System.Serializable]
public class TeamMaterial
{
    public GameTeam Team;
    public Material Material;
}
